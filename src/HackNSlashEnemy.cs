/*
 * Enemy that walks straight toward the minigame's operative and stops once any character is in its
 * range. It attacks only when a target exists, and on death it removes itself from its wave's
 * enemy list.
 */
using UnityEngine;

public class HackNSlashEnemy : HackNSlashCharacter
{
    public HackNSlashRoom.EnemyWave wave;

    protected override Vector3 GetMovementDirection()
    {
        var direction = ((Vector2)minigame.operative.transform.position - (Vector2)transform.position).normalized;

        return new Vector3(direction.x, direction.y, direction.y);
    }

    protected override bool CanAttack(HackNSlashCharacter target)
    {
        return base.CanAttack(target) && target != null;
    }

    protected override bool CanMove(Vector2 movementDirection)
    {
        return base.CanMove(movementDirection) && GetCharacterInRange() == null;
    }

    protected override void Die()
    {
        wave.enemies.Remove(this);

        base.Die();
    }
}
