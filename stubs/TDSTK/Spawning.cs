// Replacement for the TDSTK toolkit's waves, shots, pooling, sound and touch input, which can't be
// had: the members the game calls, doing the work with simple mechanics of its own.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TDSTK
{
    public static class GameControl
    {
        public static int killCount;
        public static int diamondsEarned;

        public static bool IsGamePaused()
        {
            return Time.timeScale == 0;
        }
    }

    [System.Serializable]
    public class Wave
    {
        public GameObject unitPrefab;
        public int count = 1;
        public float spawnInterval = 1;
        public List<Effect> unitEffects = new List<Effect>();
    }

    // Brings a wave at the start, then one each timeBetweenWaves or on demand; the last wave repeats.
    public class UnitSpawner : MonoBehaviour
    {
        public static UnitSpawner instance;
        public static event System.Action<int, Wave, Wave> onWaveSpawnedE;

        public List<Wave> waves = new List<Wave>();
        public Transform spawnPoint;
        public Transform exitPoint;
        public float timeBetweenWaves = 20;
        public List<UnitAI> units = new List<UnitAI>();

        int currentWave;
        float timer;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            currentWave = PassedWaveManager.instance.wavesToSkip;
            PassedWaveManager.instance.wavesToSkip = 0;
            SpawnWaveOnDemand();
        }

        void Update()
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
                SpawnWaveOnDemand();
        }

        public void SpawnWaveOnDemand()
        {
            timer = timeBetweenWaves;
            Wave wave = waves[System.Math.Min(currentWave, waves.Count - 1)];
            Wave nextWave = waves[System.Math.Min(currentWave + 1, waves.Count - 1)];
            PassedWaveManager.instance.reachedWave = currentWave;
            currentWave++;
            StartCoroutine(SpawnUnits(wave));
            onWaveSpawnedE?.Invoke(currentWave, wave, nextWave);
        }

        IEnumerator SpawnUnits(Wave wave)
        {
            for (int i = 0; i < wave.count; i++)
            {
                UnitAI unit = Instantiate(wave.unitPrefab, spawnPoint.position, Quaternion.identity).GetComponent<UnitAI>();
                foreach (Effect effect in wave.unitEffects)
                    unit.ApplyEffect(effect);
                units.Add(unit);
                yield return new WaitForSeconds(wave.spawnInterval);
            }
        }

        public UnitAI GetTargetForTurret(Unit turret)
        {
            return Nearest(turret.thisT.position, turret.GetRange(), new List<UnitAI>());
        }

        public UnitAI GetSecondTargetForTurret(UnitAI first, Unit turret)
        {
            return Nearest(turret.thisT.position, turret.GetRange(), new List<UnitAI> { first });
        }

        // The nearest live enemy within range of a point, but for those passed over.
        internal UnitAI Nearest(Vector3 from, float range, List<UnitAI> except)
        {
            UnitAI best = null;
            foreach (UnitAI unit in units)
            {
                if (unit == null || except.Contains(unit) || Vector3.Distance(from, unit.thisT.position) > range)
                    continue;
                if (best == null || Vector3.Distance(from, unit.thisT.position) < Vector3.Distance(from, best.thisT.position))
                    best = unit;
            }
            return best;
        }
    }

    // A hit-scan shot: it hits the aimed unit at once, then jumps on to chainCount more units in
    // range, each the nearest to the last one hit, and goes back to the pool.
    public class ShootObject : MonoBehaviour
    {
        public int initialChainCount;
        public int chainCount;

        public class AimInfo
        {
            public UnitAI unit;
            public Vector3 position;

            public AimInfo(UnitAI unit)
            {
                this.unit = unit;
                position = unit.thisT.position;
            }

            public AimInfo(Vector3 position)
            {
                this.position = position;
            }
        }

        public Collider GetCollider()
        {
            return GetComponent<Collider>();
        }

        // A hit-scan shot meets no collider on its way.
        public void IgnoreCollider(Collider col)
        {
        }

        public void Shoot(int layer, float range, Transform shootPoint, AttackInstance attInstance, AimInfo aimInfo)
        {
            List<UnitAI> hit = new List<UnitAI>();
            UnitAI target = aimInfo.unit;
            while (target != null && hit.Count <= chainCount)
            {
                hit.Add(target);
                Vector3 from = target.thisT.position;
                target.ApplyAttack(attInstance);
                target = UnitSpawner.instance.Nearest(from, range, hit);
            }
            ObjectPoolManager.Unspawn(gameObject);
        }
    }

    // Keeps every instance made of a prefab; an inactive one is reused before a new one is made.
    public static class ObjectPoolManager
    {
        static readonly Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            if (!pools.TryGetValue(prefab, out List<GameObject> pool))
                pools[prefab] = pool = new List<GameObject>();
            pool.RemoveAll(o => o == null);
            GameObject obj = pool.Find(o => !o.activeSelf);
            if (obj == null)
            {
                obj = Object.Instantiate(prefab, position, rotation);
                pool.Add(obj);
                return obj;
            }
            obj.transform.position = position;
            obj.transform.rotation = rotation;
            obj.SetActive(true);
            return obj;
        }

        public static void Unspawn(GameObject obj)
        {
            obj.SetActive(false);
        }
    }

    public static class AudioManager
    {
        public static void PlaySound(AudioClip clip)
        {
            AudioSource.PlayClipAtPoint(clip, Vector3.zero);
        }
    }
}

namespace TDSTK_UI
{
    // A press on the screen clicks the world object under it.
    public class TDSTouchInput : MonoBehaviour
    {
        public static TDSTouchInput instance;

        void Awake()
        {
            instance = this;
        }

        public void OnPlace(Vector2 screenPosition)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(screenPosition), out RaycastHit hit))
                hit.collider.gameObject.SendMessage("OnMouseDown");
        }
    }
}
