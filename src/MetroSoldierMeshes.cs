/*
 * Holds the four soldier models shown in the squad menu. ChangeSquad destroys the current models,
 * instantiates four from the prefab matching the squad number and, outside creation mode, dresses
 * them from that squad's saved soldiers through RefreshGuns and RefreshGear. Awake sets the static
 * Instance and an empty four-slot array, so the refresh methods need ChangeSquad to have filled it
 * first. RefreshGun swaps a preview gun onto a single model by name.
 */
using UnityEngine;

public class MetroSoldierMeshes : MonoBehaviour
{
	private static MetroSoldierMeshes instance;
	
	public PlayerCharacter prefabSeal;
	public PlayerCharacter prefabRangers;
	public PlayerCharacter prefabSf;
	public PlayerCharacter prefabJtf2;
	public PlayerCharacter prefabSAS;
	public PlayerCharacter[] characters;
	/// <summary>
	/// Starts at -1 so the first ChangeSquad call always builds models.
	/// </summary>
	int currSquad = -1;
    
    public static MetroSoldierMeshes Instance
    {
        get { return instance; }
        set { instance = value; }
    }
    
    void Awake()
    {
    	instance = this;
		characters = new PlayerCharacter[4];
    }
	
	/// <summary>
	/// Takes a 1-based index: 1 returns characters[0], and only 1 to 4 are valid.
	/// </summary>
	public PlayerCharacter GetSoldier(int index)
	{
		return characters[index - 1];
	}
	
	public void ChangeSquad(int squad, bool creationMode)
	{
		if (squad == currSquad)
		{
			//if we make the same squad selection, no need to update
			return;
		}
		
		currSquad = squad;
		
		//destroy any mesh, if it's around
		for (int i = 0; i < 4; i++)
		{
			// Unity's Destroy takes effect at the end of the frame, while the replacements below
			// are created at once.
			if (characters[i] != null)
			{
				Destroy(characters[i].gameObject);
			}
		}
		for (int i = 0; i < 4; i++)
		{
			// Squad 1 uses the SEAL prefab, 2 SF, 3 Rangers, 4 JTF2, and any other number SAS.
			if (squad == 1)
			{
				// Models are spread along the diagonal, so model 2 sits at (9134, 9134, 9134).
				characters[i] = Instantiate(prefabSeal, Vector3.one * i * 4567.0f, Quaternion.identity) as PlayerCharacter;
			}
			else if (squad == 2)
			{
				characters[i] = Instantiate(prefabSf, Vector3.one * i * 4567.0f, Quaternion.identity) as PlayerCharacter;
			}
			else if (squad == 3)
			{
				characters[i] = Instantiate(prefabRangers, Vector3.one * i * 4567.0f, Quaternion.identity) as PlayerCharacter;
			}
			else if (squad == 4)
			{
				characters[i] = Instantiate(prefabJtf2, Vector3.one * i * 4567.0f, Quaternion.identity) as PlayerCharacter;
			}
			else
			{
				characters[i] = Instantiate(prefabSAS, Vector3.one * i * 4567.0f, Quaternion.identity) as PlayerCharacter;
			}
			characters[i].dontLoadGun = true;
			characters[i].mecanimAnimator.SetInteger("breachMan", -1);
			// Moves the model and all its children to layer 0.
			SetLayerRecursive(characters[i].gameObject, 0);
		}
		
		if (!creationMode)
		{
			RefreshGuns(squad, false);
			RefreshGear(squad);
		}
	}
	
	/// <summary>
	/// Sets the layer depth-first on the object and every descendant.
	/// </summary>
	void SetLayerRecursive(GameObject gO, int layer)
	{
		gO.layer = layer;
		for (int i = 0; i < gO.transform.childCount; i++)
		{
			SetLayerRecursive(gO.transform.GetChild(i).gameObject, layer);
		}
	}
	
	public void RefreshGuns(int squad, bool updateAttachments)
	{
		for (int i = 0; i < 4; i++)
		{
			// For squad 2 and model 0 the key is "Sq2Squaddie1"; the as cast yields null if that
			// save is not a squaddie.
			MetroSaveDataSquaddie s = MetroData.Instance.GetSave("Sq" + squad + "Squaddie" + (i + 1)) as MetroSaveDataSquaddie;
			
			// The old patch is removed on every call; a patchID of 0 or 1 picks a patch prefab,
			// and any other value, including the default -1, leaves none.
			if (characters[i].myPatch != null) {
				Destroy(characters[i].myPatch);
			}
			
		    if (s.patchID == 0) {
		        GameObject o = Instantiate(Resources.Load("Prefab_CharityPatch_OperationWard57", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		        o.transform.parent = characters[i].patchParent;
		        characters[i].myPatch = o;
		        o.transform.localPosition = Vector3.zero;
		        o.transform.localEulerAngles = Vector3.zero;
		        o.transform.localScale = Vector3.one;
		    }
		    else if (s.patchID == 1) 
		    {
		        GameObject o = Instantiate(Resources.Load("Prefab_CharityPatch_YellowRibbonFund", typeof(GameObject)), Vector3.zero, Quaternion.identity) as GameObject;
		        o.transform.parent = characters[i].patchParent;
		        characters[i].myPatch = o;
		        o.transform.localPosition = Vector3.zero;
		        o.transform.localEulerAngles = Vector3.zero;
		        o.transform.localScale = Vector3.one;
			}
			
			// When the same gunId is already held and attachments need no update, continue also
			// skips the IK and animator setup below, which stay as set by the earlier load.
			if (characters[i].myGun && characters[i].myGun.gunIndex == s.gunId && !updateAttachments)
			{
				continue;
			}
			else
			{
				if (characters[i].myGun)
				{
					Destroy(characters[i].myGun.gameObject);
				}
				
				characters[i].LoadGunFromMetroDatabase(s.gunId, true);
			}
			
			// The left-hand IK target is parented to the gun's grip point, or to the gun root if
			// there is none, and zeroed locally.
			if (characters[i].myGun.LeftHandGrip)
			{
				characters[i].ikLimb.target.parent = characters[i].myGun.LeftHandGrip;
			}
			else
			{
				characters[i].ikLimb.target.parent = characters[i].myGun.transform;
			}
			characters[i].ikLimb.target.localPosition = Vector3.zero;
			characters[i].ikLimb.target.localEulerAngles = Vector3.zero;
			SetLayerRecursive(characters[i].myGun.gameObject, 0);
			
			// foregripping follows whether a grip attachment is present, and HoldingShotgun is 1
			// only for shotguns.
			characters[i].mecanimAnimator.SetBool("foregripping", characters[i].myGun.gripAttachment != null);
			if (characters[i].myGun.myType == Gun.gunType.shotgun)
			{
				characters[i].mecanimAnimator.SetFloat("HoldingShotgun", 1);
			}
			else
			{
				characters[i].mecanimAnimator.SetFloat("HoldingShotgun", 0);
			} 
		}
	}
	
	/// <summary>
	/// Unlike GetSoldier, i is zero-based here, and the gun is loaded by name rather than from a
	/// soldier save.
	/// </summary>
	public void RefreshGun(int i, string previewGun)
	{
		characters[i].LoadGun(previewGun);
		
		if (characters[i].myGun.LeftHandGrip)
		{
			characters[i].ikLimb.target.parent = characters[i].myGun.LeftHandGrip;
		}
		else
		{
			characters[i].ikLimb.target.parent = characters[i].myGun.transform;
		}
		characters[i].ikLimb.target.localPosition = Vector3.zero;
		characters[i].ikLimb.target.localEulerAngles = Vector3.zero;
		SetLayerRecursive(characters[i].myGun.gameObject, 0);
		
		characters[i].mecanimAnimator.SetBool("foregripping", characters[i].myGun.gripAttachment != null);
	}
	
	public void RefreshGear(int squad)
	{
		for (int i = 0; i < 4; i++)
		{
			MetroSaveDataSquaddie s = MetroData.Instance.GetSave("Sq" + squad + "Squaddie" + (i + 1)) as MetroSaveDataSquaddie;
			
			characters[i].LoadGear(false, s.uniform, s.vest, s.helmet, 
									s.uniformColor, s.vestColor, s.helmetColor);
			
			SetLayerRecursive(characters[i].gameObject, 0);
			
			int currPortrait = s.portrait;
			// The portrait number decides the skin material applied to model i.
			SetSkinColor(i, currPortrait);
		}
	}
	
	/// <summary>
	/// Every material slot of the skin renderer gets the same material; portrait 3, for example,
	/// gets whiteGuyMaterial.
	/// </summary>
	public void SetSkinColor(int model, int portrait)
	{
		//black: 2,7,8,9,10
		
		Material skin = null;
		
		if (portrait == 2 || portrait == 7 || portrait == 8 || portrait == 9 || portrait == 10)
		{
			skin = characters[model].blackGuyMaterial;
		}
		else
		{
			skin = characters[model].whiteGuyMaterial;
		}
		
		// Renderer.materials returns a copy, so the edited array has to be assigned back to take
		// effect.
		Material[] skinSet = characters[model].skinRenderer.materials;
		for (int j = 0; j < skinSet.Length; j++)
		{
			skinSet[j] = skin;
		}
		characters[model].skinRenderer.materials = new Material[skinSet.Length];
		characters[model].skinRenderer.materials = skinSet;
	}
}
