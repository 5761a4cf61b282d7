/*
 * Holds one squad soldier's name, specialization, six rated attributes, experience and level,
 * lifetime combat totals and equipment loadout, and stores them as a JSON string in PlayerPrefs
 * under a key built from the squad and soldier IDs. The constructor that takes two ints either
 * reads that saved record back or, when no record exists, builds a soldier with generated names
 * and default values. saveCharacter writes the same keys the loader reads, so the two must be
 * changed together. gainExperience raises the level and awards skill points, and the percentage
 * helpers turn experience into progress fractions. The equipment getters and swaps pass straight
 * through to the Loadout.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CharacterInfo {
    public int squadID;
    public int soldierID;
    public string firstName;
    public string lastName;
    public int portrait;
    public string specialization = string.Empty;
    public EnumeratedSpec enumeratedSpec;

    /// <summary>
    /// Stays -1 unless a saved record supplies a "PatchID" entry; the loader resets it to -1 before
    /// checking for that entry.
    /// </summary>
    public int patchID = -1;

    public Attribute health;
    public Attribute speed;
    public Attribute accuracy;
    public Attribute evasion;
    public Attribute reaction;
    public Attribute special;

    public int experience;
    public int level = 1;
    public int skillPoints;

    public int lifetimeKills;
    public int lifetimeAssists;
    public int lifetimeDamageTaken;
    public int lifetimeSpecialActions;

    public bool hasSecondSlot;

    public Loadout loadout;
    public int uniformColor;
    public int vestColor;
    public int helmetColor;

    /// <summary>
    /// Saved records store this as an int through a cast, so reordering or inserting members
    /// changes what existing "Spec" values load as.
    /// </summary>
    public enum EnumeratedSpec
    {
        FireteamLeader,
        WeaponsSergeant,
        Breacher,
        Medic,
        DirectAction,
        Intelligence
    };

	[System.Serializable]
    public class Attribute
    {
        /// <summary>
        /// Ratings start at 50; only increaseStat enforces this cap, and ratings read from a saved
        /// record are assigned as stored.
        /// </summary>
        public const int maxRating = 100;
        public string attributeName;
        public int rating;

        public Attribute(string name) {
            attributeName = name;
            rating = 50;
        }

        /// <summary>
        /// Returns a separate Attribute with the same name and rating, so changing the copy's
        /// rating leaves this one unchanged.
        /// </summary>
        public Attribute Copy() {
            Attribute att = new Attribute(attributeName);
            att.rating = rating;
            return att;
        }

        /// <summary>
        /// Adds one point while the rating is below 100, so 99 becomes 100 and returns true; at 100
        /// it returns false and the rating stays the same.
        /// </summary>
        public bool increaseStat() {
            if (rating < maxRating) {
                rating += 1;
                return true;
            }
            return false;
        }
    };
    /// <summary>
    /// All six attributes start at 50, with level 1 and no experience or skill points. squadID and
    /// soldierID stay 0, patchID stays -1 and the colors stay 0.
    /// </summary>
    public CharacterInfo(string fName, string lName) {
        firstName = fName;
        lastName = lName;
        health = new Attribute("Health");
		speed = new Attribute("Speed");
		accuracy = new Attribute("Accuracy");
		reaction = new Attribute("Reaction");
		evasion = new Attribute("Evasion");
		special = new Attribute("Special");
        experience = 0;
        level = 1;
        skillPoints = 0;
        loadout = new Loadout(true);
    }
    /// <summary>
    /// The PlayerPrefs key is "Squad" + squad + "Soldier" + soldier, so squad 2, soldier 3 reads
    /// "Squad2Soldier3". If the key exists but the string does not decode to a Hashtable, no field
    /// is set, and the attributes and loadout remain null.
    /// </summary>
    public CharacterInfo(int _squadID, int _soldierID) {
        squadID = _squadID;
        soldierID = _soldierID;
        if (PlayerPrefs.HasKey("Squad" + _squadID + "Soldier" + _soldierID)) {
            string datas = PlayerPrefs.GetString("Squad" + squadID + "Soldier" + soldierID);
            Hashtable hash = MiniJSON.jsonDecode(datas) as Hashtable;
            if (hash != null)
            {
                // These entries are read without a presence check, so each must exist in the saved
                // record and hold text that int.Parse accepts where one is parsed.
                firstName = hash["FirstName"].ToString();
                lastName = hash["LastName"].ToString();
                experience = int.Parse(hash["Experience"].ToString());
                level = int.Parse(hash["Level"].ToString());
                skillPoints = int.Parse(hash["SkillPoints"].ToString());
                portrait = int.Parse(hash["Mugshot"].ToString());
                patchID = -1;
                if (hash["PatchID"] != null)
                {
                    patchID = int.Parse(hash["PatchID"].ToString());
                }
                // The stored int is cast back to the enum, and its name is used as the lookup key
                // for the display string; for example, Medic looks up LocStrings.strings["Medic"].
                enumeratedSpec = (EnumeratedSpec)int.Parse(hash["Spec"].ToString());
                specialization = LocStrings.strings[enumeratedSpec.ToString()];
                // Each attribute is created at the default 50, and the saved ratings below replace
                // that value.
                health = new Attribute("Health");
                speed = new Attribute("Speed");
                accuracy = new Attribute("Accuracy");
                reaction = new Attribute("Reaction");
                evasion = new Attribute("Evasion");
                special = new Attribute("Special");
                lifetimeKills = int.Parse(hash["LifetimeKills"].ToString());
                lifetimeAssists = int.Parse(hash["LifetimeAssists"].ToString());
                lifetimeDamageTaken = int.Parse(hash["LifetimeDamageTaken"].ToString());
                lifetimeSpecialActions = int.Parse(hash["LifetimeSpecialActions"].ToString());
                setSpecialization(enumeratedSpec);
                health.rating = int.Parse(hash["HealthLv"].ToString());
                speed.rating = int.Parse(hash["SpeedLv"].ToString());
                accuracy.rating = int.Parse(hash["AccuracyLv"].ToString());
                evasion.rating = int.Parse(hash["EvasionLv"].ToString());
                reaction.rating = int.Parse(hash["ReactionLv"].ToString());
                special.rating = int.Parse(hash["SpecialLv"].ToString());

                // Older records may lack this entry; hasSecondSlot then keeps its default false.
                // Only a stored 1 turns it on.
                if (hash.Contains("HasSecondSlot")) {
                    int tempint = int.Parse(hash["HasSecondSlot"].ToString());
                    hasSecondSlot = tempint == 1;
                }

                // The Loadout is built from the gun and both inventory slot IDs, and the remaining
                // pieces are then assigned from their own entries.
                loadout = new Loadout(hash["Gun"].ToString(), hash["InvSlot0"].ToString(), hash["InvSlot1"].ToString());
                loadout.metroGunID = int.Parse(hash["GunID"].ToString());
                loadout.uniform = hash["Uniform"].ToString();
                loadout.vest = hash["Vest"].ToString();
                loadout.helmet = hash["Helmet"].ToString();

                // Color entries are optional and load as -1 when absent, which differs from the 0
                // that the name-only constructor leaves.
                uniformColor = (hash.ContainsKey("UniformColor")) ? int.Parse(hash["UniformColor"].ToString()) : -1;
                vestColor = (hash.ContainsKey("VestColor")) ? int.Parse(hash["VestColor"].ToString()) : -1;
                helmetColor = (hash.ContainsKey("HelmetColor")) ? int.Parse(hash["HelmetColor"].ToString()) : -1;
            }
        }
        else {
            // We want to generate random character info
			NameGenerator.LoadNames();
			// With no saved record, names come from NameGenerator after LoadNames runs. The
			// portrait and specialization keep their defaults (0 and FireteamLeader, with an empty
			// specialization string), and nothing is written to PlayerPrefs until saveCharacter is
			// called.
			firstName = NameGenerator.GetFirstName();
			lastName = NameGenerator.GetLastName();
			health = new Attribute("Health");
			speed = new Attribute("Speed");
			accuracy = new Attribute("Accuracy");
			reaction = new Attribute("Reaction");
			evasion = new Attribute("Evasion");
			special = new Attribute("Special");
            experience = 0;
            level = 1;
            skillPoints = 0;
            loadout = new Loadout(true);
        }
    }

    public string FullName {
        get {
            return firstName + " " + lastName;
        }
    }

    /// <summary>
    /// Joins the first initial, ". " and up to four letters of the last name, adding a period only
    /// when letters were cut, so "Martinez" gives "J. Mart." and "Lee" gives "J. Lee". firstName
    /// must be non-empty because Substring(0, 1) throws on an empty string.
    /// </summary>
    public string AbbreviatedName {
        get {
            string aName = firstName.Substring(0, 1) + ". " + lastName.Substring(0, Mathf.Min(4, lastName.Length));
            if (lastName.Length > 4) aName += ".";
            return aName;
        }
    }

    /// <summary>
    /// The index order is health, speed, accuracy, special, evasion, reaction, which is not the
    /// order of the fields. Any index outside 0–5, negatives included, also returns reaction.
    /// </summary>
    public Attribute GetIndexedAttribute(int index) {
        switch (index)
        {
            case 0:
                return health;
            case 1:
                return speed;
            case 2:
                return accuracy;
            case 3:
                return special;
            case 4:
                return evasion;
            case 5:
                return reaction;
            default:
                return reaction;
        }
    }

    /// <summary>
    /// Goes through the name constructor, so the copy gets a fresh Loadout(true) rather than this
    /// soldier's gear. The IDs, patchID, lifetime totals, second-slot flag and colors keep that
    /// constructor's defaults; the attributes are copied one by one, so the two soldiers do not
    /// share them.
    /// </summary>
    public CharacterInfo Copy() {
        return new CharacterInfo(firstName, lastName) {
            experience = experience,
            portrait = portrait,
            level = level,
            skillPoints = skillPoints,
            enumeratedSpec = enumeratedSpec,
            specialization = specialization,
            accuracy = accuracy.Copy(),
            reaction = reaction.Copy(),
            evasion = evasion.Copy(),
            health = health.Copy(),
            speed = speed.Copy(),
            special = special.Copy()
        };
    }

    /// <summary>
    /// Writes every entry the loading constructor reads, always including the optional ones, under
    /// the same key format. loadout must be non-null. This only sets the PlayerPrefs string and
    /// does not call PlayerPrefs.Save.
    /// </summary>
    public void saveCharacter() {
        Hashtable hash = new Hashtable();
        hash.Add("FirstName", firstName);
        hash.Add("LastName", lastName);
        hash.Add("Spec", (int)enumeratedSpec);
        hash.Add("SkillPoints", skillPoints);
        hash.Add("Experience", experience);
        hash.Add("Level", level);
        hash.Add("Mugshot", portrait);
        hash.Add("PatchID", patchID);
        hash.Add("HealthLv", health.rating);
        hash.Add("SpeedLv", speed.rating);
        hash.Add("AccuracyLv", accuracy.rating);
        hash.Add("SpecialLv", special.rating);
        hash.Add("EvasionLv", evasion.rating);
        hash.Add("ReactionLv", reaction.rating);

        hash.Add("LifetimeKills", lifetimeKills);
        hash.Add("LifetimeAssists", lifetimeAssists);
        hash.Add("LifetimeDamageTaken", lifetimeDamageTaken);
        hash.Add("LifetimeSpecialActions", lifetimeSpecialActions);

        // Stored as 1 or 0 because the loader parses an int and compares it with 1.
        if (hasSecondSlot) {
            hash.Add("HasSecondSlot", 1);
        }
        else {
            hash.Add("HasSecondSlot", 0);
        }

        hash.Add("Gun", loadout.gunId);
        hash.Add("GunID", loadout.metroGunID);
        hash.Add("InvSlot0", loadout.invSlot0);
        hash.Add("InvSlot1", loadout.invSlot1);
        hash.Add("Uniform", loadout.uniform);
        hash.Add("Vest", loadout.vest);
        hash.Add("Helmet", loadout.helmet);
        hash.Add("UniformColor", uniformColor);
        hash.Add("VestColor", vestColor);
        hash.Add("HelmetColor", helmetColor);
        
        PlayerPrefs.SetString("Squad" + squadID + "Soldier" + soldierID, MiniJsonExtensions.toJson(hash));
    }

    /// <summary>
    /// Only the enum changes here; the localized specialization string is not refreshed by this
    /// method.
    /// </summary>
    public void setSpecialization(EnumeratedSpec special) {
        this.enumeratedSpec = special;
    }

    /// <summary>
    /// The int is cast without a range check, so a value outside the enum, such as 7, returns its
    /// digits ("7") rather than a name.
    /// </summary>
    public static string SpecNameFromInt(int specInt) {
        EnumeratedSpec tempSpec = (EnumeratedSpec)specInt;
        return tempSpec.ToString();
    }

    // Gives the character experience, and increments the level accordingly.
    // Returns true if the player leveled up.
    public bool gainExperience(int amount) {
        // Leftover experience carries forward: each level-up subtracts the threshold just passed.
        // The comparison is strict, so experience equal to the threshold does not level up. For
        // example, if the thresholds for levels 2 and 3 were 100 and 250, gaining 400 from level 1
        // with 0 experience gives level 2 with 300, then level 3 with 50, plus 10 skill points.
        int oldlevel = level;
        experience += amount;
        int nextlevel = Statistics.experienceToNextLevel(level + 1);
        while (experience > nextlevel) {
            level += 1;
            // A step past 30 is pulled back to 30 and stops the loop before the achievement call
            // and before experience is subtracted, so experience keeps growing at the cap.
            if (level > 30) {
                level = 30;
                break;
            }
            AchievementManager.levelUp(this);
            experience -= nextlevel;
            nextlevel = Statistics.experienceToNextLevel(level + 1);
        }
        if (oldlevel < level) {
            // Five skill points are awarded per level gained, whether the gain is one level or
            // several.
            skillPoints += (level - oldlevel) * 5;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Mathf.InverseLerp clamps its result to 0–1, so experience above the next threshold reads as
    /// 1. At level 30 this returns 0.
    /// </summary>
    public float percentageTowardsNextLevel() {
        if (level == 30) return 0.0f;
        return Mathf.InverseLerp(0.0f, Statistics.experienceToNextLevel(level + 1), experience);
    }

    /// <summary>
    /// Does the same calculation as percentageTowardsNextLevel for a level and experience supplied
    /// by the caller, with no instance needed.
    /// </summary>
    public static float staticPercentage(int _level, int _experience)
    {
        if (_level == 30) return 0.0f;
        return Mathf.InverseLerp(0.0f, Statistics.experienceToNextLevel(_level + 1), _experience);
    }

    /// <summary>
    /// Gives the share of the next level's threshold that exp represents; for example, 50 against a
    /// threshold of 200 gives 0.25. Unlike the two methods above, it returns 1 at level 30, and any
    /// exp above the threshold also gives 1.
    /// </summary>
    public float percentageGainedFromExp(int exp) {
        int nextlevel = Statistics.experienceToNextLevel(level + 1);
        if (level == 30) return 1.0f;
        if (exp > nextlevel) return 1.0f; // This tells us our experience is over the next level.
        // We want a float percentage.
		return 1.0f * exp / (nextlevel * 1.0f);
    }

    /// <summary>
    /// Each of these checks compares the stored enum only and ignores the localized specialization
    /// string.
    /// </summary>
    public bool isDirectAction() {
        return enumeratedSpec == EnumeratedSpec.DirectAction;
    }

    public bool isBreacher()
    {
        return enumeratedSpec == EnumeratedSpec.Breacher;
    }

    public bool isFireteamLeader()
    {
        return enumeratedSpec == EnumeratedSpec.FireteamLeader;
    }

    public bool isMedic()
    {
        return enumeratedSpec == EnumeratedSpec.Medic;
    }

    public bool isWeaponsSergeant()
    {
        return enumeratedSpec == EnumeratedSpec.WeaponsSergeant;
    }

    public bool isIntelligence()
    {
        return enumeratedSpec == EnumeratedSpec.Intelligence;
    }

    /// <summary>
    /// Each getter and swap forwards to the Loadout, and any bool result comes from the Loadout
    /// unchanged.
    /// </summary>
    public EquipmentPiece getGun() {
        return this.loadout.getGun();
    }

    public bool swapGun(string _gunID) {
        return this.loadout.swapGun(_gunID);
    }

    public EquipmentPiece getStock() {
        return this.loadout.getStock();
    }

    public bool swapStock(string _stockID) {
        return this.loadout.swapStock(_stockID);
    }

    public EquipmentPiece getTrigger() {
        return this.loadout.getTrigger();
    }

    public bool swapTrigger(string _triggerID) {
        return this.loadout.swapTrigger(_triggerID);
    }

    public EquipmentPiece getMagazine() {
        return this.loadout.getMagazine();
    }

    public bool swapMagazine(string _magazineID) {
        return this.loadout.swapMagazine(_magazineID);
    }

    public EquipmentPiece getOptics() {
        return this.loadout.getOptics();
    }

    public bool swapOptics(string _opticsID) {
        return this.loadout.swapOptics(_opticsID);
    }

    public EquipmentPiece getBarrel() {
        return this.loadout.getBarrel();
    }

    public bool swapBarrel(string _barrelID) {
        return this.loadout.swapBarrel(_barrelID);
    }

    public EquipmentPiece getRailSystem() {
        return this.loadout.getRailSystem();
    }

    public bool swapRailSystem(string _railSystemID) {
        return this.loadout.swapRailSystem(_railSystemID);
    }

    public EquipmentPiece getUpperRail() {
        return this.loadout.getUpperRail();
    }

    public bool swapUpperRail(string _upperRailID) {
        return this.loadout.swapUpperRail(_upperRailID);
    }

    public EquipmentPiece getSideRail() {
        return this.loadout.getSideRail();
    }

    public bool swapSideRail(string _sideRailID) {
        return this.loadout.swapSideRail(_sideRailID);
    }

    public EquipmentPiece getGrip() {
        return this.loadout.getGrip();
    }

    public bool swapGrip(string _gripID) {
        return this.loadout.swapGrip(_gripID);
    }

    public EquipmentPiece getMuzzle() {
        return this.loadout.getMuzzle();
    }

    public bool swapMuzzle(string _muzzleID) {
        return this.loadout.swapMuzzle(_muzzleID);
    }

    public EquipmentPiece getInvSlot0() {
        return this.loadout.getInvSlot0();
    }

    public bool swapInvSlot0(string _invSlot0) {
        return this.loadout.swapInvSlot0(_invSlot0);
    }

    public EquipmentPiece getInvSlot1() {
        return this.loadout.getInvSlot1();
    }

    public bool swapInvSlot1(string _invSlot1) {
        return this.loadout.swapInvSlot1(_invSlot1);
    }
}
