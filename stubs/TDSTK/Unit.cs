// Replacement for the TDSTK toolkit's units and attacks, which can't be had: the members the game
// calls, with simple mechanics of its own. Damage rolls between min and max, crits multiply it,
// effects slow a unit or burn it for their duration, and a kill pays the unit's reward in coins.
using System.Collections.Generic;
using UnityEngine;

namespace TDSTK
{
    public class Unit : MonoBehaviour
    {
        public string unitName;
        public Sprite icon;
        public float hitPoint = 10;
        public int reward = 1;

        public AttackStats attackStats = new AttackStats();
        public float cooldown = 1;
        public float currentCD;
        public float range = 3;
        public bool enableRangeAttack = true;
        public GameObject shootObject;
        public List<Transform> shootPointList = new List<Transform>();
        public float shootPointDelay;

        public Transform turretObj;
        public bool smoothTurretRotation;
        public float turretTrackingSpeed = 90;
        public UnitAnimation uAnimation;

        public Transform thisT;
        public GameObject thisObj;

        List<Effect> activeEffects = new List<Effect>();

        void Awake()
        {
            thisT = transform;
            thisObj = gameObject;
        }

        public virtual void Start()
        {
        }

        // Effects run out; a burning unit loses hit points meanwhile.
        public virtual void Update()
        {
            foreach (Effect effect in activeEffects.ToArray())
            {
                effect.duration -= Time.deltaTime;
                if (effect.duration <= 0)
                    activeEffects.Remove(effect);
                TakeDamage(effect.damagePerSecond * Time.deltaTime);
            }
        }

        public float GetRange()
        {
            return range;
        }

        public float GetSpeedMultiplier()
        {
            float multiplier = 1;
            foreach (Effect effect in activeEffects)
                multiplier *= 1 - effect.slow;
            return multiplier;
        }

        public Collider GetCollider()
        {
            return GetComponent<Collider>();
        }

        // The effect travels with the stats as they are set.
        public AttackStats ModifyAttackStatsToExistingEffect(AttackStats stats)
        {
            return stats;
        }

        public void ApplyAttack(AttackInstance attack)
        {
            AttackStats stats = attack.stats;
            float damage = Random.Range(stats.damageMin, stats.damageMax);
            if (Random.Range(0f, 1f) < stats.critChance)
                damage *= stats.critMultiplier;
            ApplyEffect(stats.effect);
            TakeDamage(damage);
        }

        public void ApplyEffect(Effect effect)
        {
            if (effect != null && effect.duration > 0)
                activeEffects.Add(effect.Clone());
        }

        void TakeDamage(float damage)
        {
            if (hitPoint <= 0 || damage <= 0)
                return;
            hitPoint -= damage;
            if (hitPoint > 0)
                return;
            GameControl.killCount++;
            CoinManager.instance.coins += reward;
            UnitSpawner.instance.units.Remove(this as UnitAI);
            Destroy(gameObject);
        }
    }

    // An enemy: walks straight to the spawner's exit and leaves the game there.
    public class UnitAI : Unit
    {
        public float moveSpeed = 1;

        public override void Update()
        {
            base.Update();
            if (hitPoint <= 0)
                return;
            Vector3 exit = UnitSpawner.instance.exitPoint.position;
            thisT.position = Vector3.MoveTowards(thisT.position, exit, moveSpeed * GetSpeedMultiplier() * Time.deltaTime);
            if (thisT.position == exit)
            {
                UnitSpawner.instance.units.Remove(this);
                Destroy(gameObject);
            }
        }
    }

    // No animation runs headless: the attack is only counted.
    public class UnitAnimation : MonoBehaviour
    {
        public int rangeAttacks;

        public void AttackRange()
        {
            rangeAttacks++;
        }
    }

    public class AttackInstance
    {
        public Unit srcUnit;
        public AttackStats stats;

        public AttackInstance(Unit srcUnit, AttackStats stats)
        {
            this.srcUnit = srcUnit;
            this.stats = stats;
        }
    }

    [System.Serializable]
    public class AttackStats
    {
        public float damageMin;
        public float damageMax;
        public float critChance;
        public float critMultiplier;
        public int effectIdx;
        public int effectID = -1;
        public Effect effect = new Effect();

        public AttackStats Clone()
        {
            return (AttackStats)MemberwiseClone();
        }

        public AttackStats Add(AttackStats other)
        {
            return Combine(other, (a, b) => a + b);
        }

        // A multiplier left at 0 is unset and leaves the value as it is.
        public AttackStats Multiply(AttackStats other)
        {
            return Combine(other, (a, b) => b == 0 ? a : a * b);
        }

        AttackStats Combine(AttackStats other, System.Func<float, float, float> f)
        {
            return new AttackStats
            {
                damageMin = f(damageMin, other.damageMin),
                damageMax = f(damageMax, other.damageMax),
                critChance = f(critChance, other.critChance),
                critMultiplier = f(critMultiplier, other.critMultiplier),
                effectIdx = effectIdx,
                effectID = effectID,
                effect = effect
            };
        }
    }

    [System.Serializable]
    public class Effect
    {
        public Sprite icon;
        public float duration;
        public float slow;
        public float damagePerSecond;

        public Effect Add(Effect other)
        {
            return Combine(other, (a, b) => a + b);
        }

        // A multiplier left at 0 is unset and leaves the value as it is.
        public Effect Multiply(Effect other)
        {
            return Combine(other, (a, b) => b == 0 ? a : a * b);
        }

        internal Effect Clone()
        {
            return (Effect)MemberwiseClone();
        }

        Effect Combine(Effect other, System.Func<float, float, float> f)
        {
            return new Effect
            {
                icon = icon ?? other.icon,
                duration = f(duration, other.duration),
                slow = f(slow, other.slow),
                damagePerSecond = f(damagePerSecond, other.damagePerSecond)
            };
        }
    }
}
