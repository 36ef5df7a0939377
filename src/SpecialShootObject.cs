using UnityEngine;
using TDSTK;

public class SpecialShootObject : MonoBehaviour
{
    public TDSTK.ShootObject baseObject;
}
