/*
 * Drives a character in the hack-and-slash minigame. Each frame, while the character is active,
 * Update asks the subclass for a movement direction and takes a target from the characters in
 * range. It then attacks, moves or idles, in that order of priority. Attacks and hits run as
 * coroutines that keep isBusy set for a fixed time, and isBusy blocks moving, attacking and idling
 * until the coroutine ends. Trigger colliders keep charactersInRange current. Subclasses override
 * the virtual hooks to supply input, position rules and death handling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HackNSlashCharacter : MonoBehaviour
{
    /// <summary>
    /// Gate for Update. Nothing runs per frame until Activate is called.
    /// </summary>
    protected bool active;

    public MinigameHackNSlash minigame;

    public float movementSpeed = 5f;
    public float health = 3f;
    public float damage = 1f;
    public float attackTime = 0.5f;
    public float attackCooldown = 3f;
    public float takeDamageTime = 0.5f;

    public string walkAnimation = "walk";

    /// <summary>
    /// Time.time of the last attack. It starts at 0, so with attackCooldown 3 the first attack is
    /// allowed once Time.time reaches 3.
    /// </summary>
    private float lastAttackTime;

    protected Actor actor;

    /// <summary>
    /// Facing kept between frames. Only east or west is ever set, and the facing picks the skeleton
    /// and flip for walking and attacking.
    /// </summary>
    private Node.Dir currentDirection = Node.Dir.E;

    /// <summary>
    /// Characters currently inside this one's trigger. OnTriggerEnter2D adds them without
    /// duplicates and OnTriggerExit2D removes them.
    /// </summary>
    protected List<HackNSlashCharacter> charactersInRange = new List<HackNSlashCharacter>();

    public string attackAnimation;
    public string takeDamageAnimation;

    /// <summary>
    /// The last attack or hit coroutine started, kept so that a new hit can stop it.
    /// </summary>
    Coroutine currentActionCoroutine;

    protected bool isBusy;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    protected virtual void Init()
    {
        actor = GetComponent<Actor>();
        actor.Init();
    }

    public void Activate()
    {
        active = true;
    }

    public void Deactivate()
    {
        active = false;
    }

    public void Move(Vector3 direction)
    {
        // Speed is applied after normalising, so diagonal input is not faster. For example, speed
        // 5 over a 0.02 s frame gives a 0.1 unit step.
        var directionNormalized = direction.normalized;

        Vector3 velocity = directionNormalized * movementSpeed * Time.deltaTime;
        var futurePosition = transform.position + velocity;

        // A zero step, from zero input or zero deltaTime, leaves the facing and the animation
        // unchanged.
        if (Vector3.Distance(futurePosition, transform.position) == 0)
        {
            return;
        }

        // The Vector3 is passed to a Vector2 parameter, so z is dropped for this check.
        if (!PositionIsValid(futurePosition))
        {
            return;
        }

        currentDirection = VectorToDir(directionNormalized);
        bool flipX;
        var skeletonType = actor.DirectionToSkeletonType(currentDirection, out flipX);
        // The walk animation runs at half the movement speed as its timescale, for example 2.5 for
        // speed 5.
        var animationSpeed = movementSpeed / 2f;

        actor.PlayAnimation(skeletonType, walkAnimation, loop: true, flipSkeleton: flipX, timescale: animationSpeed);

        transform.Translate(velocity);
    }

    public virtual bool PositionIsValid(Vector2 position)
    {
        return true;
    }

    public virtual void TakeDamage(float damage)
    {
        // A hit interrupts any attack or earlier hit still running, so isBusy is reset by the new
        // coroutine instead.
        if (currentActionCoroutine != null)
        {
            StopCoroutine(currentActionCoroutine);
        }

        currentActionCoroutine = StartCoroutine(TakeDamageCoroutine(damage));
    }

    IEnumerator TakeDamageCoroutine(float damage)
    {
        isBusy = true;

        // Scales the clip to fit takeDamageTime. A 1 s clip with takeDamageTime 0.5 plays at 2x.
        var animationMultiplier = actor.GetAnimationDuration(takeDamageAnimation) / takeDamageTime;
        actor.PlayAnimation(Actor.SkeletonType.Default, takeDamageAnimation, loop: false, flipSkeleton: false, timescale: animationMultiplier, forceAnimation: true);
        // With the default health 3 and damage 1, the third hit brings health to 0 and calls Die.
        health -= damage;
        if (health <= 0)
        {
            Die();
        }

        yield return new WaitForSeconds(takeDamageTime);

        isBusy = false;
    }

    protected virtual void Die()
    {
        Destroy(gameObject);
    }

    public virtual void Attack(HackNSlashCharacter target)
    {
        currentActionCoroutine = StartCoroutine(AttackCoroutine(target));
    }

    IEnumerator AttackCoroutine(HackNSlashCharacter target)
    {
        isBusy = true;
        bool flipX;
        var skeletonType = actor.DirectionToSkeletonType(currentDirection, out flipX);
        actor.SetSkeleton(skeletonType, flip: flipX);
        // Same speed-up as for hits: the clip duration divided by attackTime.
        var animationMultiplier = actor.GetAnimationDuration(attackAnimation) / attackTime;
        actor.PlayAnimation(skeletonType, attackAnimation, loop: false, flipSkeleton: flipX, timescale: animationMultiplier, forceAnimation: true);

        // Damage lands when the attack starts, not when its animation ends. A null target still
        // plays the attack and starts the cooldown.
        if (target != null)
        {
            target.TakeDamage(damage);
        }

        actor.PlayAnimation(attackAnimation, false, false, 1f, false);
        // The cooldown counts from the start of the attack, because this line runs before the
        // wait.
        lastAttackTime = Time.time;
        yield return new WaitForSeconds(attackTime);

        isBusy = false;
    }

    protected HackNSlashCharacter GetCharacterInRange()
    {
        return C.FindActiveListElement(charactersInRange, true);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Searches the collider's object and its parents, so a child collider counts for its
        // character.
        var c = collision.gameObject.GetComponentInParent<HackNSlashCharacter>();

        if (c != null)
        {
            if (!charactersInRange.Contains(c))
            {
                charactersInRange.Add(c);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var c = collision.gameObject.GetComponentInParent<HackNSlashCharacter>();

        if (charactersInRange.Contains(c))
        {
            charactersInRange.Remove(c);
        }

    }

    private Node.Dir VectorToDir(Vector3 directionVector)
    {
        // Only the sign of x matters, so pure vertical movement keeps the previous facing.
        if (directionVector.x > 0)
        {
            return Node.Dir.E;
        }
        if (directionVector.x < 0)
        {
            return Node.Dir.W;
        }
        return currentDirection;
    }

    protected virtual Vector3 GetMovementDirection()
    {
        return Vector3.zero;
    }

    protected virtual bool CanMove(Vector2 movementDirection)
    {
        return !isBusy && movementDirection != Vector2.zero;
    }

    protected virtual bool CanAttack(HackNSlashCharacter target)
    {
        return !isBusy && Time.time - lastAttackTime >= attackCooldown;
    }

    protected virtual void Update()
    {
        if (!active)
        {
            return;
        }

        var movementDirection = GetMovementDirection();
        var targetNearby = GetCharacterInRange();

        // The order sets priority: an attack wins over moving, and idle plays only when neither
        // applies and no action is running.
        if (CanAttack(targetNearby))
        {
            Attack(targetNearby);
        }
        else if (CanMove(movementDirection))
        {
            Move(movementDirection);
        }
        else if (!isBusy)
        {
            Idle();
        }
    }

    void Idle()
    {
        actor.PlayAnimation(Actor.SkeletonType.Default, "ambient", true);
    }
}
