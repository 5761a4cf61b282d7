/*
 * Shows one squad member in a menu as a 3D soldier model, parented under this object, plus name,
 * class and level labels filled from that squaddie's save. Start registers the preview with the
 * selected-squad save and the squaddie save, so that their changes call Refresh, and OnDestroy
 * removes those links. OnEnable places the model outside creation mode, and Refresh places it
 * again in creation mode. Each startCheckingOut method sets a request on this preview and a flag
 * shared by all previews, and Update turns the pair into a one-frame animator bool.
 */
using UnityEngine;

public class MetroSoldierPreview : MonoBehaviour, IRefreshable
{
    public int squaddieIndex;

    private UILabel labelName, labelClass, labelLevel;

    private int squadID, squaddieID, lastGun;

    public float manScale = 120f;

    public bool creationMode;
    public string creationGunName;

    public PlayerCharacter soldierMan;

    private static bool someoneCheckingOutRifle = false; //No one else should be playing that animation right now
    private static bool someoneCheckingOutShotgun = false;
    private static bool someoneCheckingOutGear = false;

    public bool checkingOutShotgun = false;
    public bool checkingOutRifle = false; //If you want this soldier to be cool, start checking out his rifle
    public bool checkingOutGear = false;

    /// <summary>
    /// Holds the frame number of the last Refresh, so that several save notifications in one frame
    /// fill the labels only once; -1 means Refresh has not run yet.
    /// </summary>
    private int frameRefreshed = -1;

	void Start ()
    {
        labelName = MetroHelper.GetComponent<UILabel>(transform, "Name");
        labelClass = MetroHelper.GetComponent<UILabel>(transform, "Class");
        labelLevel = MetroHelper.GetComponent<UILabel>(transform, "Level");

        // squadID is captured once here, so the links made below keep pointing at the squad
        // selected when this preview started, even if the selection changes later.
        squadID = PlayerValues.CurrentlySelectedSquadIndex;
        squaddieID = squaddieIndex;

        //Register to the things
        MetroData.Instance.GetSave("SelectedSquad").AddRefreshLink(this);
        MetroData.Instance.GetSave("Sq" + squadID + "Squaddie" + squaddieIndex).AddRefreshLink(this);
    }

    void OnEnable()
    {
        if (!creationMode)
        {
            SpawnSoldierModel();

            // If the label still holds its placeholder text, Refresh has not filled it yet.
            if (MetroHelper.GetComponent<UILabel>(transform, "Name").text == "Placeholder Name")
            {
                Refresh();
            }
        }
    }

    void OnDestroy()
    {
        // Links are removed from two saves: the squaddie save of the currently selected squad,
        // where Refresh registers, and the one Start registered under squadID. The two keys differ
        // only when the selection changed in between.
        int squad = PlayerValues.CurrentlySelectedSquadIndex;
        MetroSaveDataSquaddie sData = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squad + "Squaddie" + squaddieIndex);
        sData.RemoveRefreshLink(this);
        MetroData.Instance.GetSave("SelectedSquad").RemoveRefreshLink(this);
        MetroData.Instance.GetSave("Sq" + squadID + "Squaddie" + squaddieIndex).RemoveRefreshLink(this);
    }

    void Update()
    {
        if (soldierMan != null)
        {
            soldierMan.mecanimAnimator.SetInteger("breachMan", -1); //He shouldnt be doing some animation they have set

            //Always pull out the shotgun
            soldierMan.mecanimAnimator.SetBool("CheckedOutShotgun", true);

            //Machine gun check out requests
            if (checkingOutRifle)
            {
                // A request plays only if the shared flag is still set, and the first preview
                // whose Update sees it clears it. The instance flag is cleared either way, so the
                // else branch writes false on the next frame and the bool stays true for a single
                // frame.
                if (someoneCheckingOutRifle)
                {
                    someoneCheckingOutRifle = false;
                    soldierMan.mecanimAnimator.SetBool("CheckedOutRifle", true);
                }
                checkingOutRifle = false;
            }
            else
            {
                soldierMan.mecanimAnimator.SetBool("CheckedOutRifle", false);
            }

            //Shotgun check out requests
            if (checkingOutShotgun)
            {
                //Only use stored boolean
                if (someoneCheckingOutShotgun)
                {
                    someoneCheckingOutShotgun = false;
                    soldierMan.mecanimAnimator.SetBool("CheckedOutShotgun", true);
                }
                checkingOutShotgun = false; //always set back
            }
            else
            {
                // This overwrites the unconditional true written earlier in the same Update, so
                // without a pending request the shotgun bool ends the frame false.
                soldierMan.mecanimAnimator.SetBool("CheckedOutShotgun", false);
            }

            //Gear request
            if (checkingOutGear)
            {
                //Only use stored boolean
                if (someoneCheckingOutGear)
                {
                    someoneCheckingOutGear = false;
                    soldierMan.mecanimAnimator.SetBool("CheckedOutGear", true);
                }
                checkingOutGear = false; //always set back
            }
            else
            {
                soldierMan.mecanimAnimator.SetBool("CheckedOutGear", false);
            }
        }
    }

    private void SpawnSoldierModel()
    {
        // The squad comes from the selected-squad save. While squad creation is running (its squad
        // index is not -1), the squad being created is shown instead; createSquad resets that
        // index to -1 when it finishes.
        int squad = ((MetroSaveDataSquad)MetroData.Instance.GetSave("SelectedSquad")).SquadIndex;

        //Check to see if it is during squad splash page ALSO
        if (MetroSquadCreationData.squadIndex != -1)
        {
            squad = MetroSquadCreationData.squadIndex;
        }

        Vector3 modelPositionOffset = new Vector3(190, -650, -113);
        MetroSoldierMeshes.Instance.ChangeSquad(squad, creationMode);
        // Squaddie indices start at 1, matching the save keys, while RefreshGun below is passed
        // squaddieIndex-1.
        soldierMan = MetroSoldierMeshes.Instance.GetSoldier(squaddieIndex);
        soldierMan.transform.parent = transform;

        //Offset them a bit so they dont block text that I am really, really attached to.
        soldierMan.transform.localScale = Vector3.one * manScale;
        soldierMan.transform.localPosition = modelPositionOffset;
        soldierMan.transform.localEulerAngles = new Vector3(0, 168, 0);
        if (!creationMode)
        {
            MetroSoldierMeshes.Instance.RefreshGuns(squad, true);
        }
        else
        {
            MetroSoldierMeshes.Instance.RefreshGun(squaddieIndex-1, creationGunName);
        }
        MetroSoldierMeshes.Instance.RefreshGear(squad);
        lastGun = soldierMan.myGun.gunIndex;
    }

    /// <summary>
    /// Sets the layer on the object and then, by recursion, on every descendant, depth first.
    /// </summary>
    private void SetLayerRecursive(GameObject gO, int layer)
    {
        gO.layer = layer;
        for (int i = 0; i < gO.transform.childCount; i++)
        {
            SetLayerRecursive(gO.transform.GetChild(i).gameObject, layer);
        }
    }

    #region IRefreshable stuff

    /// <summary>
    /// Refreshes the name, class and level labels
    /// of this prefab from the soldier save.
    /// </summary>
    public void Refresh()
    {
        // Avoid redundant refreshes in the same frame
        if (frameRefreshed == Time.frameCount)
        {
            return;
        }
        frameRefreshed = Time.frameCount;

        // Reads the save of the currently selected squad; for example, squad 2 and squaddieIndex 3
        // give the key "Sq2Squaddie3".
        int squad = PlayerValues.CurrentlySelectedSquadIndex;
        MetroSaveDataSquaddie sData = (MetroSaveDataSquaddie)MetroData.Instance.GetSave("Sq" + squad + "Squaddie" + squaddieIndex);

        if (creationMode)
        {
            SpawnSoldierModel();
        }

        // Removing and then adding re-registers this preview with the save for the current
        // selection, which can differ from the one Start linked under squadID.
        sData.RemoveRefreshLink(this);
        sData.AddRefreshLink(this);

        // The labels are written only when a Name label is found, and the class text wraps the
        // localized spec name in a rich-text color tag.
        if (MetroHelper.GetComponent<UILabel>(transform, "Name") != null)
        {
            //Also set his name.
            MetroHelper.GetComponent<UILabel>(transform, "Name").text = sData.name;
            MetroHelper.GetComponent<TextMesh>(transform, "Class").text = "<color='black'>" + LocStrings.strings[CharacterInfo.SpecNameFromInt(sData.specID)] + "</color>";
            MetroHelper.GetComponent<UILabel>(transform, "Level").text = "" + sData.level;
        }
    }
    #endregion

    public void startCheckingOutRifle()
    {
        // Setting both flags queues the animation. Update plays it on this preview's next frame,
        // unless another preview consumes the shared flag first.
        someoneCheckingOutRifle = true;
        checkingOutRifle = true;
    }

    public void startCheckingOutShotgun()
    {
        someoneCheckingOutShotgun = true;
        checkingOutShotgun = true;
    }

    public void startCheckingOutGear()
    {
        someoneCheckingOutGear = true;
        checkingOutGear = true;
    }
}
