/*
 * Keeps one persistent holder of turret data and turret prefabs. On Start it loads each turret's
 * saved state by unitName and applies it both to that entry and to every prefab whose Turret has
 * the same name.
 */
using System.Collections.Generic;
using TDSTK;
using UnityEngine;

public class TurretManager : MonoBehaviour {
    public static TurretManager instance;
    public List<Turret> turrets = new List<Turret>();
    public List<GameObject> turretPrefabs = new List<GameObject>();

    void Awake () {
        // The first instance survives scene loads; any later copy destroys itself at once, so a
        // single manager remains.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    void Start()
    {
        UpdateList();
    }

    public void UpdateList()
    {
        SaveLoadManager saveLoadManager = new SaveLoadManager();
        foreach(Turret tur in turrets)
        {
            SaveLoadManager.TurretSerializable ts = saveLoadManager.LoadTurret(tur.unitName);
            tur.LoadFromPrefs(ts);
            foreach (GameObject tp in turretPrefabs)
            {
                Turret t = tp.GetComponent<Turret>();
                // Prefabs with no matching name in turrets keep their own values.
                if (t.unitName.Equals(tur.unitName))
                {
                    t.LoadFromPrefs(ts);
                }
            }
        }
    }

    public void UpdateTurret(Turret tur)
    {
        for(int i = 0; i < turrets.Count; i++)
        {
            // Replaces every entry with the same name; nothing is added when no name matches.
            if (turrets[i].unitName.Equals(tur.unitName))
            {
                turrets[i] = tur;
            }
        }
    }
}
