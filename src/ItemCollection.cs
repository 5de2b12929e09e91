/*
 * Makes a trigger into a weapon pickup. When the player enters and does not already own the weapon
 * type, the type is added to the PlayerHandler's owned list and equipped. The pickup object is
 * then destroyed and a pickup sound plays at the player's position.
 */
using UnityEngine;
using TMPro;
using FMODUnity;

public class ItemCollection : MonoBehaviour
{
    public Weapons weaponType;
    [SerializeField]
    private GameObject weaponObject;
    public EventReference weaponPickup;
    private FMOD.Studio.EventInstance weaponPickupInstance;

    private void OnTriggerEnter(Collider other)
    {
        // Read before the tag check, but used only inside the Player branch.
        BasePlayer player = other.gameObject.GetComponent<BasePlayer>();
        bool containsWeapon = false;
        if (other.gameObject.tag == "Player")
        {

            // Duplicate check: an already-owned weapon leaves the pickup in place and plays no
            // sound.
            foreach(Weapons w in player._handler.weapons)
            {
                if(w == weaponType)
                {
                    containsWeapon = true;
                }
            }
            if(!containsWeapon)
            {
                player._handler.weapons.Add(weaponType);

                // Picking up the duck throws it at once, returning to the previous weapon after
                // about a second.
                if (weaponType == Weapons.Ducky)
                {
                    Weapons lastWeapon = other.gameObject.GetComponent<ShootingTest>().selectedWeapon;

                    player.StartCoroutine(player.Duck(lastWeapon));
                    other.gameObject.GetComponent<ShootingTest>().selectedWeapon = weaponType;
                }
                else
                {
                    other.gameObject.GetComponent<ShootingTest>().selectedWeapon = weaponType;
                }

                Destroy(weaponObject);

                weaponPickupInstance = RuntimeManager.CreateInstance(weaponPickup);
                weaponPickupInstance.set3DAttributes(RuntimeUtils.To3DAttributes(other.gameObject.transform.position));
                weaponPickupInstance.start();
                // Released straight after starting so FMOD frees the instance once the sound ends;
                // OnDestroy stops it only if it is still valid at that point.
                weaponPickupInstance.release();
            }
        }
    }
    private void OnDestroy()
    {
        if (weaponPickupInstance.isValid())
        {
            weaponPickupInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            weaponPickupInstance.release();
        }
    }
}
