/*
 * Drives the squad confirmation screen: refresh fills four soldier rows and the squad name from
 * the static creation data, and startSquadNameKeyboard opens an on-screen keyboard for renaming
 * the squad. While that keyboard is open, Update cleans its text every frame and mirrors it into
 * the label. When the keyboard closes, Update writes the name back to the creation data and turns
 * menu sliding back on.
 */
using UnityEngine;

public class MetroSquadConfirmationManager : MonoBehaviour
{
    public UITexture[] soldierPortraits;
    public UILabel[] soldierNames;
    public TextMesh[] soldierClasses;

    public UILabel squadNameText;
    public string squadName;
    private TouchScreenKeyboard squadNameKeyboard;

    public static string alphabetAndAccents = "QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnm'-";

    public static string alphabetAndAccentsAndNumbers = " 0123456789QWERTYUIOPASDFGHJKLZXCVBNMqwertyuiopasdfghjklzxcvbnm'/-";

    void Awake()
    {
        LocStrings.Init();
    }

    void Update()
    {
        if (squadNameKeyboard != null)
        {
            if (squadNameKeyboard.text != null)
            {
                if (squadNameKeyboard.text.Length > 0)
                {
                    // Capitalizes the first letter; for example, "alpha team" becomes "Alpha
                    // team".
                    if (char.IsLower(squadNameKeyboard.text[0]))
                    {
                        squadNameKeyboard.text = char.ToUpper(squadNameKeyboard.text[0]) + squadNameKeyboard.text.Substring(1);
                    }
                }
            }

            // Caps the name at 21 characters.
            if (squadNameKeyboard.text.Length > 21)
            {
                squadNameKeyboard.text = squadNameKeyboard.text.Substring(0, 21);
            }

            for (int i = 0; i < squadNameKeyboard.text.Length; i++)
            {
                // Removes any character outside the allowed set and restarts the scan: i becomes
                // -1, so the loop's increment starts again at 0. For "Ab!c" the '!' is removed,
                // leaving "Abc".
                if (!alphabetAndAccentsAndNumbers.Contains(squadNameKeyboard.text.Substring(i, 1)))
                {
                    squadNameKeyboard.text = squadNameKeyboard.text.Remove(i, 1);
                    i = -1;
                }
            }
            setSquadNameText(squadNameKeyboard.text);
            if ((squadNameKeyboard.done) || (squadNameKeyboard.wasCanceled) || (!squadNameKeyboard.active))
            {
                // An empty result restores the name stored in the creation data before editing,
                // instead of committing a blank name.
                if (squadNameKeyboard.text == string.Empty)
                {
                    setSquadNameText(MetroSquadCreationData.squadName);
                }
                squadNameKeyboard = null;
                MetroSquadCreationData.squadName = squadName;
                MetroUISlider.Instance.enableSliding = true;
            }
        }

        // In the editor, squadName is copied to the creation data every frame, so a value set on
        // this component reaches it.
        if (Application.isEditor)
        {
            MetroSquadCreationData.squadName = squadName;
        }
    }

    public void startSquadNameKeyboard()
    {
        if (squadNameKeyboard == null)
        {
            // Sliding stays off while the keyboard is open, and Update turns it back on when the
            // keyboard closes.
            MetroUISlider.Instance.enableSliding = false;
            squadNameKeyboard = new TouchScreenKeyboard(squadName, TouchScreenKeyboardType.NamePhonePad, false, false, false, false, LocStrings.strings["mustEnterName"]);
        }
    }

    public void refresh()
    {
        for (int i = 0; i < 4; i++)
        {
            MetroSquadCreationData.soldierInfo soldier = MetroSquadCreationData.soldiers[i];

            int portrait = soldier.portrait;
            int spec = soldier.specialization;
            string nombre = soldier.firstName + "\n" + MetroSquadCreationData.soldiers[i].lastName;

            soldierNames[i].text = nombre;
            soldierClasses[i].text = LocStrings.strings[CharacterInfo.SpecNameFromInt(spec)];

            // Portrait n loads the material "Portraits/Mug" + n; for example, 7 gives
            // "Portraits/Mug7".
            soldierPortraits[i].material = (Material)Resources.Load("Portraits/Mug" + portrait, typeof(Material));
        }
        setSquadNameText(MetroSquadCreationData.squadName);
    }

    public void setSquadNameText(string sname)
    {
        squadNameText.text = sname;
        squadName = sname;
    }

}
