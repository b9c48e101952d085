using UnityEngine;


/// <summary>
/// Has no members.
/// </summary>
public class OTR_SpecialWeaponResponder : MonoBehaviour
{
}
