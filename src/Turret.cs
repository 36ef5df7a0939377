using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TDSTK;

public class Turret : Unit
{
    public AudioClip shootSound = null;

    //for aiming
    public UnitAI target = null;
    
    private Vector3 targetLastPos;
    //GameObject that shouldn't have a sprite or collider
    public GameObject blankShootObject = null;
    //for applying upgrades
    private AttackStats baseAttackStats;
        //extra effects
        public List<Effect> effects = new List<Effect>();
    public UpgradeStats upgradedStats;
    public UpgradeStats skill1;
    public UpgradeStats skill2;
    public UpgradeStats skill3;
    public int maxLevel = 3;
    public int currentLevel;
    public int upgradeCost = 0;
    public int sellCost = 10;
    public int[] upgradeCosts = new int[3];
    float prevCooldown;
    public float upgradeCostMultiplier = 0.15f;
    public bool isUsingSpecialBullets = false;
    public int storeLevel = 0;
    public bool skill1Unlocked = false;
    public bool skill2Unlocked = false;
    public bool skill3Unlocked = false;
    public int skill1LevelRequired = 0;
    public int skill2LevelRequired = 0;
    public int skill3LevelRequired = 0;
    public bool[] skillsBought = new bool[3];
    public bool[] skillsUnlocked = new bool[3];
    //for buffs / if this is a buffing tower
    public bool isAura = false;
    bool shootsTwoTargets = false;
    int chainIncrease = 0;

    //model switching
    public GameObject spawnedPrefab;
    public TurretModelReplacement[] models;
    private bool _shouldAim = true;

    public override void Start()
    {
        baseAttackStats = attackStats;

        upgradedStats = new UpgradeStats();
        upgradedStats.effectUpgradeType = UpgradeStats.EffectUpgrade.multiply;
        upgradedStats.effect = new Effect();
        upgradedStats.attackStatsUpgradeType = UpgradeStats.AttackStatsUpgrade.multiply;
        upgradedStats.attackStats = new AttackStats();
        upgradedStats.attackStats.damageMin = 2.8f;
        upgradedStats.attackStats.damageMax = 2.8f;
        upgradedStats.attackStats.critMultiplier = 1;
        upgradedStats.changesCooldown = true;
        upgradedStats.cooldownMultiplier = 0.85f;
        upgradedStats.changesRange = true;
        upgradedStats.rangeModifier = 1.3f;

        //effect upgrades go like this:
        //if upgrade type is "add", then add this effect
        //if upgrade type is "multiply", then multiply this effect
        //if upgrade type is "override", then override the effect with the upgrade's effect
        //if upgrade type is "addNew", then add the effect as an extra effect

        //attackstat upgrades go like this:
        //if upgrade type is "multiply", then multiply the turrets stats
        //if upgrade type is "add", then add to the turrets stats
        //if upgrade type is "override", then override the turrets stats

        //upgradestat will:
        //change cooldown:
        //if bool changesCooldown, then multiply cooldown time with cooldownMultiplier

        //change range:
        //if bool changesRange, then multiply range with rangeModifier

        //shoot a second target
        //if bool addsNewShootPoint, then the turret also shoots a second target.

        spawnedPrefab = models[0].gameObject;
        currentLevel = 1;
        ChangeModel(1);
        upgradeCost = upgradeCosts[currentLevel];    
    }

    /// <summary>
    /// applies the store upgrade to tower
    /// </summary>
    public void StoreUpgrade()
    {
        if (storeLevel == 0)
        {
            storeLevel++;
        }
        else
        {
            BuySkill(UpgradeCenter.instance.upgradeStats);
            storeLevel++;
        }
    }

    /// <summary>
    /// upgrades turret level based on cost and applies the skill
    /// </summary>
    public void Upgrade()
    {
        currentLevel++;

        sellCost += upgradeCost;
        if (currentLevel < maxLevel)
        {
            upgradeCost = upgradeCosts[currentLevel];
        }

        BuySkill(upgradedStats);

        ChangeModel(currentLevel);
    }

    public void BuySpecialSkill(int skillLevel)
    {
        switch (skillLevel)
        {
            case (1):
                BuySkill(skill1);
                skillsBought[0] = true;
                break;
            case (2):
                BuySkill(skill2);
                skillsBought[1] = true;
                break;
            case (3):
                BuySkill(skill3);
                skillsBought[2] = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// applies a passed in upgrade to tower stats
    /// </summary>
    /// <param name="stats"></param>
    public void BuySkill(UpgradeStats stats)
    {
        //apply effect upgrade
        switch (stats.effectUpgradeType)
        {
            case (UpgradeStats.EffectUpgrade.overrid):
                attackStats.effectIdx = stats.attackStats.effectIdx;
                attackStats.effectID = stats.attackStats.effectID;
                attackStats.effect = stats.effect;
                break;
            case (UpgradeStats.EffectUpgrade.add):
                if(attackStats.effect != null)
                {
                    attackStats.effect = attackStats.effect.Add(stats.effect);
                }
                break;
            case (UpgradeStats.EffectUpgrade.multiply):
                if(attackStats.effect != null)
                {
                    attackStats.effect = attackStats.effect.Multiply(stats.effect);
                }
                break;
            case (UpgradeStats.EffectUpgrade.addNew):
                effects.Add(stats.effect);
                break;
            default:
                break;
        }
        

        //apply attack upgrade
        switch (stats.attackStatsUpgradeType)
        {
            case (UpgradeStats.AttackStatsUpgrade.overrid):
                attackStats = stats.attackStats;
                break;
            case (UpgradeStats.AttackStatsUpgrade.add):
                attackStats = attackStats.Add(stats.attackStats);
                break;
            case (UpgradeStats.AttackStatsUpgrade.multiply):
                attackStats = attackStats.Multiply(stats.attackStats);
                break;
            default:
                break;
        }

        //change cooldown, range, and addsNewShootPoint
        if (stats.changesCooldown)
        {
            cooldown = cooldown * stats.cooldownMultiplier;
        }
        if (stats.changesRange)
        {
            range = range * stats.rangeModifier;
        }
        if (stats.addsNewShootPoint)
        {
            shootsTwoTargets = true;
        }

        CoinManager.instance.coins -= stats.cost;

        chainIncrease += stats.chainIncrease;
    }

    //finds the current target, counts down the cooldown, and aims and shoots if there's a target
    public override void Update()
    {
        if (GameControl.IsGamePaused())
            return;

        target = UnitSpawner.instance.GetTargetForTurret(this);

        currentCD -= Time.deltaTime;

        if (target == null)
            return;

        float targetDist = Vector3.Distance(thisT.position, target.thisT.position);
        //aims turret at target
        AimAtTarget(targetDist);
        //shoots target
        ShootTarget(targetDist);
    }

    /// <summary>
    /// aims turret at target with tracking speed
    /// </summary>
    /// <param name="targetDist"></param>
    private void AimAtTarget(float targetDist)
    {
        if (!_shouldAim)
        {
            return;
        }

        if (turretObj == null) return;

        if (target == null || targetDist > GetRange() * 1.25f) return;

        Vector3 wantedTargetPos = target.thisT.position;
        Vector3 normalizedSrcPos = new Vector3(turretObj.position.x, wantedTargetPos.y, turretObj.position.z);
        Quaternion wantedRot = Quaternion.LookRotation(wantedTargetPos - normalizedSrcPos);

        if (!smoothTurretRotation)
        {
            turretObj.rotation = wantedRot;
        }
        else
        {
            turretObj.rotation = Quaternion.Lerp(turretObj.rotation, wantedRot, GetRotateSpeed(turretObj.rotation, wantedRot, turretTrackingSpeed));
        }
    }
    private float GetRotateSpeed(Quaternion srcRot, Quaternion wantedRot, float rotSpd)
    {
        float angle = Quaternion.Angle(srcRot, wantedRot);
        if (angle == 0)
        {
            return 0;
        }
        return Time.deltaTime * rotSpd * GetSpeedMultiplier() / angle;
    }

    /// <summary>
    /// shoots target
    /// </summary>
    /// <param name="targetDist"></param>
    private void ShootTarget(float targetDist = 0) 
    {
        //check if range attack && cooldown over
        if (enableRangeAttack && currentCD <= 0)
        {
            StartCoroutine(_ShootTarget(targetDist));
        }
    }
    private IEnumerator _ShootTarget(float targetDist)
    {
        if (targetDist > GetRange())
        {
            yield break;
        }

        TDSTK.AudioManager.PlaySound(shootSound);

        currentCD = cooldown;      

        yield return new WaitForSeconds(0.5f);//delay 0.5f
        
        //=============================================================================================================
        if (uAnimation != null)
        {
            uAnimation.AttackRange();
            
        }

        List<Collider> soColliderList = new List<Collider>();
        for (int i=0; i<shootPointList.Count; i++){
            AttackInstance attInstance = new AttackInstance(this, ModifyAttackStatsToExistingEffect(attackStats.Clone()));

            if (target != null) targetLastPos = target.thisT.position;
            ShootObject.AimInfo aim = target != null ? new ShootObject.AimInfo(target) : new ShootObject.AimInfo(targetLastPos);

            Quaternion shootRot = shootPointList[i].rotation;
            if (target != null) //lock only when its 'tracking'
                shootRot = Quaternion.LookRotation(target.thisT.position-thisT.position);

            GameObject soObj = ObjectPoolManager.Spawn(shootObject, shootPointList[i].position, shootRot);
            
            ShootObject soInstance = soObj.GetComponent<ShootObject>();
            soInstance.chainCount = soInstance.initialChainCount + chainIncrease;
            soInstance.IgnoreCollider(GetCollider());
            for (int k = 0; k < soColliderList.Count; k++)
            {
                soInstance.IgnoreCollider(soColliderList[k]);
            }

            if (soInstance.GetCollider() != null)
            {
                soColliderList.Add(soInstance.GetCollider());
            }
            
            soInstance.Shoot(thisObj.layer, GetRange(), shootPointList[i], attInstance, aim);

            //shoot extra effects
            if (effects.Count > 0)
            {
                foreach (Effect e in effects)
                {
                    AttackInstance bulletEffectAttInstance = new AttackInstance(this, ModifyAttackStatsToExistingEffect(new AttackStats() { damageMin = 0, damageMax = 0, critChance = 0, effect = e }));

                    GameObject blankObj = ObjectPoolManager.Spawn(blankShootObject, shootPointList[i].position, shootRot);

                    ShootObject blankObjectInstance = blankObj.GetComponent<ShootObject>();
                    blankObjectInstance.IgnoreCollider(GetCollider());
                    for (int k = 0; k < soColliderList.Count; k++)
                    {
                        blankObjectInstance.IgnoreCollider(soColliderList[k]);
                    }

                    if (blankObjectInstance.GetCollider() != null)
                    {
                        soColliderList.Add(blankObjectInstance.GetCollider());
                    }

                    blankObjectInstance.Shoot(thisObj.layer, GetRange(), shootPointList[i], bulletEffectAttInstance, aim);
                }
            }

            if (shootPointDelay > 0) yield return new WaitForSeconds(shootPointDelay);
        }
        
        if (shootsTwoTargets)
        {
            AttackInstance attInstance = new AttackInstance(this, ModifyAttackStatsToExistingEffect(attackStats.Clone()));

            UnitAI nTarget = UnitSpawner.instance.GetSecondTargetForTurret(this.target, this);

            if (nTarget != null) targetLastPos = nTarget.thisT.position;
            ShootObject.AimInfo aim = nTarget != null ? new ShootObject.AimInfo(nTarget) : new ShootObject.AimInfo(targetLastPos);

            Quaternion shootRot = shootPointList[0].rotation;
            if (nTarget != null) //lock only when its 'tracking'
                shootRot = Quaternion.LookRotation(nTarget.thisT.position - thisT.position);

            GameObject soObj = ObjectPoolManager.Spawn(shootObject, shootPointList[0].position, shootRot);
            
            ShootObject soInstance = soObj.GetComponent<ShootObject>();
            soInstance.chainCount = soInstance.initialChainCount + chainIncrease;
            soInstance.IgnoreCollider(GetCollider());
            for (int k = 0; k < soColliderList.Count; k++)
            {
                soInstance.IgnoreCollider(soColliderList[k]);
            }

            if (soInstance.GetCollider() != null)
            {
                soColliderList.Add(soInstance.GetCollider());
            }
            
            soInstance.Shoot(thisObj.layer, GetRange(), shootPointList[0], attInstance, aim);

            //shoot extra effects
            if (effects.Count > 0)
            {
                foreach (Effect e in effects)
                {
                    AttackInstance bulletEffectAttInstance = new AttackInstance(this, ModifyAttackStatsToExistingEffect(new AttackStats() { damageMin = 0, damageMax = 0, critChance = 0, effect = e }));

                    GameObject blankObj = ObjectPoolManager.Spawn(blankShootObject, shootPointList[0].position, shootRot);

                    ShootObject blankObjectInstance = blankObj.GetComponent<ShootObject>();
                    blankObjectInstance.IgnoreCollider(GetCollider());
                    for (int k = 0; k < soColliderList.Count; k++)
                    {
                        blankObjectInstance.IgnoreCollider(soColliderList[k]);
                    }

                    if (blankObjectInstance.GetCollider() != null)
                    {
                        soColliderList.Add(blankObjectInstance.GetCollider());
                    }

                    blankObjectInstance.Shoot(thisObj.layer, GetRange(), shootPointList[0], bulletEffectAttInstance, aim);
                }
            }
        }

        _shouldAim = true;
        yield return null;
    }

    /// <summary>
    /// loads attackStats from prefs
    /// </summary>
    public void LoadFromPrefs(SaveLoadManager.TurretSerializable turret)
    {
        if (turret == null)
            return;

        cooldown = turret.cooldown;
        storeLevel = turret.storeLevel;
        skill1Unlocked = turret.skill1Unlocked;
        skillsUnlocked[0] = turret.skill1Unlocked;
        skill2Unlocked = turret.skill2Unlocked;
        skillsUnlocked[1] = turret.skill2Unlocked;
        skill3Unlocked = turret.skill3Unlocked;
        skillsUnlocked[2] = turret.skill3Unlocked;

        base.attackStats.damageMin = turret.damageMin;
        base.attackStats.damageMax = turret.damageMax;
    }

    /// <summary>
    /// changes model
    /// </summary>
    /// <param name="_level"></param>
    private void ChangeModel(int _level)
    {
        Debug.Log("Changing model");
        TurretModelReplacement model = models[_level - 1];

        spawnedPrefab.SetActive(false);

        turretObj = model.turretObject;
        shootPointList = model.shootPointList;

        spawnedPrefab = model.gameObject;
        spawnedPrefab.SetActive(true);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, GetRange());
    }
}
