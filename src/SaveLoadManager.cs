/*
 * Copies turret fields into a serializable record, writes it as JSON to PlayerPrefs keyed by unit
 * name, and reads it back by that name.
 */
using UnityEngine;

public class SaveLoadManager
{
    [System.Serializable]
    public class TurretSerializable
    {
        public string unitName;
        public float cooldown;
        public int storeLevel;
        public bool skill1Unlocked, skill2Unlocked, skill3Unlocked;
        public float damageMin;
        public float damageMax;
    }
    
    public void Save(Turret turret)
    {
        TurretSerializable turretData = new TurretSerializable
        {
            unitName = turret.unitName,
            cooldown = turret.cooldown,
            storeLevel = turret.storeLevel,
            skill1Unlocked = turret.skill1Unlocked,
            skill2Unlocked = turret.skill2Unlocked,
            skill3Unlocked = turret.skill3Unlocked,
            damageMin = turret.attackStats.damageMin,
            damageMax = turret.attackStats.damageMax
        };

        string turretJson = JsonUtility.ToJson(turretData);
        // TurretManager gets the live turret, not the serialized copy.
        TurretManager.instance.UpdateTurret(turret);

        // The key is the unit name, so two turrets with the same name overwrite each other.
        PlayerPrefs.SetString(turretData.unitName, turretJson);
    }

    public TurretSerializable LoadTurret(string name)
    {
        string turretJson = PlayerPrefs.GetString(name, string.Empty);

        // A missing key returns the empty default, so a turret that was never saved yields null.
        if (turretJson != string.Empty)
        {
            return JsonUtility.FromJson<TurretSerializable>(turretJson);
        }
        return null;
    }
}
