/*
 * Player-controlled character. It reads movement and attack input from the Rewired player chosen
 * by playerId and limits movement to the minigame camera's bounds. On death it opens a
 * retry-or-leave confirmation popup instead of being destroyed.
 */
using Rewired;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class HackNSlashOperative : HackNSlashCharacter
{
    public int playerId;
    Player player;

    CharacterController characterController;

    protected override void Init()
    {
        base.Init();

        player = ReInput.players.GetPlayer(playerId);
        characterController = GetComponent<CharacterController>();
    }

    protected override bool CanAttack(HackNSlashCharacter target)
    {
        return base.CanAttack(target) && player.GetButton("Attack");
    }

    protected override Vector3 GetMovementDirection()
    {
        Vector3 direction = Vector3.zero;
        direction.x = player.GetAxis("Move Horizontal");
        direction.y = player.GetAxis("Move Vertical");
        // z copies the vertical axis, so Translate in Move shifts depth together with vertical
        // movement.
        direction.z = direction.y;

        return direction;
    }

    public override bool PositionIsValid(Vector2 position)
    {
        var inCameraBoundary = 1;

        var cameraConstraints = M.CM.GetCameraConstraints(minigame.camera);

        // Each check ANDs a 0 or 1 into the flag, and all bounds are strict. With min x -10 and
        // max x 10, a position at x 10 is rejected.
        inCameraBoundary &= (position.x > cameraConstraints[0] ? 1 : 0);
        inCameraBoundary &= (position.x < cameraConstraints[1] ? 1 : 0);
        inCameraBoundary &= (position.y > cameraConstraints[2] ? 1 : 0);
        inCameraBoundary &= (position.y < cameraConstraints[3] ? 1 : 0);

        return inCameraBoundary != 0;
    }

    protected override void Die()
    {
        // base.Die is not called, so the operative stays in the scene while the popup offers a
        // replay or a return to the map.
        M.UI.confirmationPopup.Open(
            onConfirm: () =>
            {
                // retry
                M.MM.ReplayContent();
            },
            onDecline: () =>
            {
                // go back to map
                M.MM.PlayContent(MainManager.ContentType.MapMenu, MainManager.ContentType.GamePlay, true);
            },
            title: M.LANG["ui_level_failed"],
            message: M.LANG["ui_try_again"],
            confirm: M.LANG["ui_yes"],
            cancel: M.LANG["ui_no"]
            );
    }
}
