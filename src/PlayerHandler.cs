/*
 * Stores the player's movement tuning, run flags, settings and weapon stats in a ScriptableObject
 * that the menu and the levels share. Most members are plain properties over serialized fields. A
 * few setters do more: currentHealth handles death by saving and loading the death scene, each
 * volume setter pushes its value to an FMOD bus, and shotgunAmmo caps itself to 0..2.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using UnityEngine.InputSystem;
using FMOD.Studio;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "PlayerHandler", menuName = "Game/Player Handler")]
[System.Serializable]
public class PlayerHandler : ScriptableObject
{

    // Health
    [Header("Health Attributes")]
    [SerializeField] private int _maxHealth;
    [SerializeField] private int _currentHealth;

    // Movement
    [Header("Movement")]
    [SerializeField] private float _topSpeed;
    [SerializeField] private float _accelerationTime;
    [SerializeField] private float _gravity;
    [SerializeField] private float _jumpPower;
    [SerializeField] private float _deadZone;
    [SerializeField] private float _drag;

    // Current Run Values
    [Header("Run Variables")]
    public bool firstRunCompleted;
    public bool hardMode;
    public bool runDone;

    // Player customisation
    [Header("Settings")]
    public Resolutions resolution;
    [SerializeField] private float _masterVolume;
    [SerializeField] private float _musicVolume;
    [SerializeField] private float _sfxVolume;
    [SerializeField] private float _ambienceVolume;
    [SerializeField] private float _xSens;
    [SerializeField] private float _ySens;

    // Propeller-mode status
    public bool propellerMode;

    // Collected weapons
    [Header("Collected Weapons")]
    [SerializeField] public List<Weapons> weapons;
    [HideInInspector] public Weapons weaponType;

    // Player Weapons

    // Pencil Weapon
    [SerializeField][HideInInspector] private int _pencilDamage;
    [SerializeField][HideInInspector] private float _pencilProjSpeed;
    [SerializeField][HideInInspector] private float _pencilFireRate;

    // Shotgun Weapon
    [SerializeField][HideInInspector] private int _shotgunPelletDamage;
    [SerializeField][HideInInspector] private float _shotgunRange;
    [SerializeField][HideInInspector] private float _shotgunFireRate;
    /// <summary>
    /// The initializer 2 only fills a newly created asset. After that the serialized value is used,
    /// and the shotgunAmmo setter keeps it within 0..2.
    /// </summary>
    [SerializeField][HideInInspector] private float _shotgunAmmo = 2;
    [SerializeField][HideInInspector] private float _shotgunAmmoCooldown;


    //Rubber Duck Weapon
    [SerializeField][HideInInspector] private int _duckDamage;
    [SerializeField][HideInInspector] private float _duckRadius;
    [SerializeField][HideInInspector] private float _duckRadiusPerBounce;
    [SerializeField][HideInInspector] private float _duckCooldown;

    #region Getters and Setters
    /// <summary>
    /// Does not re-cap _currentHealth; the cap applies only when currentHealth is next set.
    /// </summary>
    public int maxHealth
    {
        get { return _maxHealth; }
        set { _maxHealth = value; }
    }

    public int currentHealth
    {
        get { return _currentHealth; }
        set
        {
            _currentHealth = value;
            if(_currentHealth > _maxHealth) // If currentHealth is more than maxHealth, then set currentHealth to maxHealth
            {
                _currentHealth = _maxHealth;
            }
            if(_currentHealth <= 0) // If currentHealth is 0 or less, then the player is dead. Mark the run as done, set currentHealth to maxHealth, save and load the death scene
            {
                // runDone and the refill are set before Save runs, so both are in place when Save
                // is called. Save needs an object tagged Player with a SaveFile in the scene.
                // Example: with maxHealth 5, setting -2 gives runDone true and health 5, then
                // DeathScene loads.
                runDone = true;
                _currentHealth = _maxHealth;
                GameObject.FindGameObjectWithTag("Player").GetComponent<SaveFile>().Save();
                SceneManager.LoadScene("DeathScene");
            }
        }
    }


    public float topSpeed
    {
        get { return _topSpeed; }
        set { _topSpeed = value; }
    }

    public float accelerationTime
    {
        get { return _accelerationTime; }
        set { _accelerationTime = value; }
    }

    public float gravity
    {
        get { return _gravity; }
        set { _gravity = value; }
    }


    public float jumpPower
    {
        get { return _jumpPower; }
        set { _jumpPower = value; }
    }

    public float deadZone
    {
        get { return _deadZone; }
        set { _deadZone = value; }
    }

    public float drag
    {
        get { return _drag; }
        set { _drag = value; }
    }

    public float masterVolume
    {
        get { return _masterVolume; }
        set
        {
            _masterVolume = value;
            // bus:/ is FMOD's master bus path. The value is stored even when the lookup fails, and
            // the failure only logs a warning.
            Bus masterBus = RuntimeManager.GetBus("bus:/");
            if (masterBus.isValid())
            {
                masterBus.setVolume(_masterVolume);
            }
            else
            {
                Debug.LogWarning("Master Bus Not Found!");
            }

        }
    }

    /// <summary>
    /// Follows the masterVolume pattern on bus:/Music, as the SFX and ambience setters do on their
    /// own buses. A bus path that does not match the FMOD project only produces the warning.
    /// </summary>
    public float musicVolume
    {
        get { return _musicVolume; }
        set
        {
            _musicVolume = value;
            Bus musicBus = RuntimeManager.GetBus("bus:/Music");
            if (musicBus.isValid())
            {
                musicBus.setVolume(_musicVolume);
            }
            else
            {
                Debug.LogWarning("Music Bus Not Found!");
            }

        }
    }

    public float sfxVolume
    {
        get { return _sfxVolume; }
        set
        {
            _sfxVolume = value;
            Bus sfxBus = RuntimeManager.GetBus("bus:/SFX");
            if (sfxBus.isValid())
            {
                sfxBus.setVolume(_sfxVolume);
            }
            else
            {
                Debug.LogWarning("SFX Bus Not Found!");
            }

        }
    }

    public float ambienceVolume
    {
        get { return _ambienceVolume; }
        set
        {
            _ambienceVolume = value;
            Bus ambienceBus = RuntimeManager.GetBus("bus:/Ambience");
            if (ambienceBus.isValid())
            {
                ambienceBus.setVolume(_ambienceVolume);
            }
            else
            {
                Debug.LogWarning("Ambience Bus Not Found!");
            }

        }
    }

    /// <summary>
    /// Sensitivities are stored as given, with no range check or side effect.
    /// </summary>
    public float xSens
    {
        get { return _xSens; }
        set { _xSens = value; }
    }

    public float ySens
    {
        get { return _ySens; }
        set { _ySens = value; }
    }

    /// <summary>
    /// Weapon stats are stored as given; shotgunAmmo is the only one with a range.
    /// </summary>
    public int pencilDamage
    {
        get { return _pencilDamage; }
        set { _pencilDamage = value; }
    }

    public float pencilProjSpeed
    {
        get { return _pencilProjSpeed; }
        set { _pencilProjSpeed = value; }
    }



    public float pencilFireRate
    {
        get { return _pencilFireRate; }
        set { _pencilFireRate = value; }
    }

    public int shotgunPelletDamage
    {
        get { return _shotgunPelletDamage; }
        set { _shotgunPelletDamage = value; }
    }

    public float shotgunRange
    {
        get { return _shotgunRange; }
        set { _shotgunRange = value; }
    }

    public float shotgunFireRate
    {
        get { return _shotgunFireRate; }
        set { _shotgunFireRate = value; }
    }

    /// <summary>
    /// Ammo is a float, so a partial charge such as 1.5 is kept as it is. 2.5 becomes 2 and -0.3
    /// becomes 0.
    /// </summary>
    public float shotgunAmmo
    {
        get { return _shotgunAmmo; }
        set { _shotgunAmmo = value; if (_shotgunAmmo > 2f) { _shotgunAmmo = 2f; } else if (_shotgunAmmo < 0) { _shotgunAmmo = 0f; } }
    }
    public float shotgunAmmoCooldown { 
        get { return _shotgunAmmoCooldown; } 
        set { _shotgunAmmoCooldown = value; } 
    }


    public int duckDamage
    {
        get { return _duckDamage; }
        set { _duckDamage = value; }
    }

    public float duckRadius
    {
        get { return _duckRadius; }
        set { _duckRadius = value; }
    }

    public float duckRadiusPerBounce
    {
        get { return _duckRadiusPerBounce; }
        set { _duckRadiusPerBounce = value; }
    }

    public float duckCooldown
    {
        get { return _duckCooldown; }
        set { _duckCooldown = value; }
    }

    #endregion
}
