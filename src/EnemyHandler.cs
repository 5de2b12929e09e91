/*
 * Holds an enemy type's stats in a ScriptableObject asset. Each enemy works on its own copy made
 * by Clone, which Instantiate fills with this asset's serialized values. SetGameObject ties that
 * copy to its scene object, and the currentHealth setter caps health and destroys that object once
 * health reaches zero or below.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyHandler", menuName = "Game/Enemy Handler")]
[System.Serializable]
public class EnemyHandler : ScriptableObject
{
    [Header("Enemy Type")]
    public EnemyType _type;

    [Header("Base Attributes")]
    [SerializeField] private int _maxHealth;
    [SerializeField] private int _currentHealth;
    [SerializeField] private float _attackRadius;
    [SerializeField] private float _stopRadius;
    [SerializeField] private float _detectionRadius;

    [Header("Movement")]
    [SerializeField] private float _moveSpeed;

    /// <summary>
    /// Per-type attack values are serialized but hidden from the default inspector. Outside this
    /// class they are read and changed through the matching properties below.
    /// </summary>
    [SerializeField][HideInInspector] private int _blackboardProjDamage;
    [SerializeField][HideInInspector] private float _blackboardProjRange;
    [SerializeField][HideInInspector] private float _blackboardProjSpeed;

    [SerializeField][HideInInspector] private int _broccoliniHeadbuttDamage;
    [SerializeField][HideInInspector] private float _broccoliniFallCooldown;
    [SerializeField][HideInInspector] private float _broccoliniJumpForceX;
    [SerializeField][HideInInspector] private float _broccoliniJumpForceY;

    [SerializeField][HideInInspector] private int _monsterBedDamage;
    [SerializeField][HideInInspector] private int _monsterShockwaveDamage;
    [SerializeField][HideInInspector] private float _monsterShockwaveDuration;
    [SerializeField][HideInInspector] private float _monsterShockwaveRadius;

    /// <summary>
    /// Null until SetGameObject runs. Health dropping to zero or below destroys this object.
    /// </summary>
    [HideInInspector] public GameObject gameObject;

    /// <summary>
    /// Enemies that share the asset without cloning would also share one _currentHealth, so damage
    /// to one would change the stored asset.
    /// </summary>
    public EnemyHandler Clone()
    {
        return Instantiate(this);
    }

    public void SetGameObject(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }

    #region Getters and Setters
    /// <summary>
    /// Setting maxHealth does not re-cap _currentHealth. Lowering it from 10 to 5 leaves current
    /// health at 10 until currentHealth is next set.
    /// </summary>
    public int maxHealth {  get { return _maxHealth; } set { _maxHealth = value; } }

    /// <summary>
    /// The cap runs before the death check. With maxHealth 10, setting 15 stores 10, while setting
    /// -3 stores -3 and destroys gameObject. With maxHealth 0, any value ends at 0 or below and
    /// destroys it.
    /// </summary>
    public int currentHealth {  get { return _currentHealth; } set 
        { 
            _currentHealth = value; 
            if(_currentHealth > _maxHealth)
            {
                _currentHealth = _maxHealth;
            }

            if(_currentHealth <=  0)
            {
                Destroy(gameObject);
            }

        } 
    }



    public float detectionRadius {  get { return _detectionRadius; } set { _detectionRadius = value; } }

    public float attackRadius { get { return _attackRadius; } set { _attackRadius = value; } }

    public float stopRadius { get { return _stopRadius; } set { _stopRadius = value; } }

    public float moveSpeed {  get { return _moveSpeed; } set { _moveSpeed = value; } }

    public int blackboardProjDamage { get { return _blackboardProjDamage; } set { _blackboardProjDamage = value; } }

    public float blackboardProjRange {  get { return _blackboardProjRange; } set { _blackboardProjRange = value; } }

    public float blackboardProjSpeed {  get { return _blackboardProjSpeed; } set { _blackboardProjSpeed = value; } }

    public int broccoliniHeadbuttDamage { get { return _broccoliniHeadbuttDamage; } set { _broccoliniHeadbuttDamage = value; } }

    public float broccoliniFallCooldown {  get { return _broccoliniFallCooldown; } set { _broccoliniFallCooldown = value; } }

    public float broccoliniJumpForceX {  get { return _broccoliniJumpForceX; } set { _broccoliniJumpForceX = value; } }

    public float broccoliniJumpForceY { get { return _broccoliniJumpForceY; } set { _broccoliniJumpForceY = value; } }
    
    public int monsterBedDamage { get { return _monsterBedDamage; } set { _monsterBedDamage = value; } }
    public int monsterShockwaveDamage { get { return _monsterShockwaveDamage; } set { _monsterShockwaveDamage = value; } }
    public float monsterShockwaveDuration { get { return _monsterShockwaveDuration; } set { _monsterShockwaveDuration = value; } }
    public float monsterShockwaveRadius { get {return _monsterShockwaveRadius; } set { _monsterShockwaveRadius = value; } }




    #endregion
}
