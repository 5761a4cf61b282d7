/*
 * One saved, customized gun: its source gun ids, name, stats, and the part and color for each
 * attachment slot. Copy returns a shallow clone; since every field is a string or a value type,
 * the clone shares nothing changeable with the original.
 */
using System;

[Serializable]
public class MetroGunSaveInfo
{
	public int gunIndex;
	public string baseGunId = string.Empty;
	public string originalGunId = string.Empty;
	public string customName = string.Empty;
	
	public int accuracy;
	public float weight;
	public float noise;
	public float damage;
	public float fireDelay;
	
	public int baseGunColor = -1;
	
	public string gripId = string.Empty;
	public int gripColor = -1;
	public string suppId = string.Empty;
	public int suppColor = -1;
	public string sightsId = string.Empty;
	public int sightsColor = -1;
	public string irId = string.Empty;
	public int irColor = -1;
	public string lightId = string.Empty;
	public int lightColor = -1;
	public string gasId = string.Empty;
	public string triggerId = string.Empty;
	
	public MetroGunSaveInfo Copy()
	{
		return (MetroGunSaveInfo)MemberwiseClone();
	}
}
