/*
 * Runs an operative's work at a target it walked to. Interact either finishes at once or, when a
 * Mechanics component is present, starts the Interaction coroutine. That coroutine keeps the
 * target busy through a wait, ends the action, notifies a Stageable, unlocks a follow-up target,
 * can hide the object, and may queue a post-interaction target on the operative. While the target
 * is in an operative's schedule it blinks, darkening and brightening sprites and raising a fill
 * phase on meshes, until StopBlinking clears the flag that drives the loop. Interact sets the
 * operative field, and HandlePostInteractionTarget reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OperativeTarget : PathTarget
{
    #region Fields - Inspector

    public Operative.Role operativeRole;
    /// <summary>
    /// A dirty, cleanable order target that also has a service point asks for that service point's
    /// cleaner role. Otherwise the inspector role is used.
    /// </summary>
    public Operative.Role OperativeRole
    {
        get
        {
            ServicePoint sp = GetComponent<ServicePoint>();
            OrderTarget ot = GetComponent<OrderTarget>();
            if(sp != null && ot != null && ot.cleanable && ot.isDirty) return sp.cleaner;
            return operativeRole;
        }
    }
    public enum InteractionType { Default, Service, Cleaning, Checkout, NoNo }
    [HideInInspector]
    public InteractionType interactionType = InteractionType.Default;
    public PathTarget targetToUnlock;
    public float unlockDelay = 0;
    public bool disappearAfterInteraction;
    public bool forceBlinking = false;
    public bool forcePulseOnClick = false;
    public string interactionAnimation = null;
    public OperativeTarget postInteractionTarget;
    public enum PostInteractionTargetBehaviour { Always, OnSuccess, WhenIdle}
    public PostInteractionTargetBehaviour postInteractionTargetBehaviour;
    [SerializeField]
    private bool ignoreLockForPostInteractionTaret = false;

    #endregion
    #region Fields - Cache & State

    protected Stageable _stageable = null;
    protected Operative operative;
    private Mechanics mechanics;
    protected bool blink = false;
    protected bool _working = false;
    public bool IsWorking { get { return _working; } }
    protected bool _actionStarted = false;

    #endregion


    protected override void Start()
    {
        base.Start();
        mechanics = GetComponent<Mechanics>();
    }


    /// <summary>
    /// Does nothing until Interact has stored an operative. Always queues the target
    /// unconditionally. OnSuccess queues it for any interaction type except NoNo. WhenIdle queues
    /// it only when the operative has nothing scheduled.
    /// </summary>
    public void HandlePostInteractionTarget(InteractionType interactionType, bool breakLock = false)
    {
        if(operative == null || postInteractionTarget == null) return;
        bool op = false;
        switch(postInteractionTargetBehaviour)
        {
            case PostInteractionTargetBehaviour.Always:
                op = true;
                break;
            case PostInteractionTargetBehaviour.OnSuccess:
                op = interactionType != InteractionType.NoNo;
                break;
            case PostInteractionTargetBehaviour.WhenIdle:
                op = !operative.HasyAnyTargetInSchedule();
                break;
        }
        if(op)
        {
            operative.AddTarget(postInteractionTarget, true, breakLock, ignoreLockForPostInteractionTaret);
        }

    }
    public override void Interact(PathWalker walker, System.Action onFinish)
    {
        M.PP.VisitOperativeTarget(this.name);
        // Calls made while an interaction is running are dropped, but the visit above is still
        // recorded.
        if(_working) return;
        operative = walker.GetComponent<Operative>();
        // Blinking stops once the operative no longer holds this target in its schedule.
        if(!operative.HasTargetInSchedule(this)) StopBlinking();
        if(mechanics == null)
        {
            PlayInteractionAnimation(walker, interactionAnimation);
            operative.SetVirtualItem(null);
            onFinish.Invoke();
        }
        else
        {
            // StartCoroutine runs Interaction up to its first yield at once, so the action has
            // started before the interaction type is read here. The coroutine reads the stored
            // type only after its wait, when it already holds this value.
            StartCoroutine(Interaction(operative, onFinish, mechanics));
            interactionType = mechanics.GetInteractionType();
            M.GM.CheckInteractionSeries(interactionType);
        }
    }

    public virtual IEnumerator Interaction(Operative operative, System.Action onFinish, Mechanics mechanics)
    {
        _working = true;
        // OnActionEnd further down runs only if this start succeeded.
        _actionStarted = mechanics.TryActionStart(operative);
        // A predicted failure runs the operative's NoCoroutine. Otherwise the configured animation
        // plays, or "work" when that animation is the empty string.
        if(!mechanics.PredictSuccess())
        {
            StartCoroutine(operative.NoCoroutine());
        }
        else if(interactionAnimation != "")
        {
            PlayInteractionAnimation(operative, interactionAnimation);
        }
        else
        {
            PlayInteractionAnimation(operative, "work");
        }
        yield return new WaitForSeconds(M.BM.GetValue("workTime", this.name));
        // _working stays true for the whole wait, which is what blocks re-entry in Interact.
        _working = false;
        if(_actionStarted) mechanics.OnActionEnd(operative);
        // The Stageable is looked up once and kept after it is found.
        if(_stageable == null) _stageable = GetComponent<Stageable>();
        if(_stageable != null)
        {
            _stageable.Interact(_stageable.actionType);
        }

        // Unlocking runs as its own coroutine, so unlockDelay does not delay onFinish.
        StartCoroutine(UnlockNextTarget());
        // The object stays active and only its renderers and colliders are switched off.
        // Deactivating it would stop the UnlockNextTarget coroutine just started on it.
        if(disappearAfterInteraction)
        {
            SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
            Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
            foreach(SpriteRenderer sprite in sprites)
            {
                sprite.enabled = false;
            }
            foreach(Collider2D collider in colliders)
            {
                collider.enabled = false;
            }
        }
        HandlePostInteractionTarget(interactionType, operative.targetLock);
        onFinish.Invoke();
    }

    protected void PlayInteractionAnimation(PathWalker walker, string animationName)
    {
        Actor actor = walker.GetComponent<Actor>();
        if(actor != null)
        {
            bool flipX;
            actor.SetSkeleton(actor.DirectionToSkeletonType(workDirection, out flipX), flipX);
            actor.PlayAnimation(animationName, true);
        }
    }

    /// <summary>
    /// The flag check keeps a second Blink loop from starting while one is running.
    /// </summary>
    private void StartBlinking()
    {
        if(blink) return;
        StopCoroutine(Blink());
        StartCoroutine(Blink());
    }

    public void StopBlinking()
    {
        blink = false;
    }

    /// <summary>
    /// Each 0.5 s cycle lowers sprite RGB by 0.025 per step in its first half and raises it in the
    /// second, while the mesh fill phase moves the other way. The timer advances by frame time, so
    /// the number of steps per half depends on the frame rate. At the end of the cycle, the timer
    /// and alpha reset and that step changes no colour.
    /// </summary>
    protected virtual IEnumerator Blink()
    {
        blink = true;
        float time = 0.5f;
        float timer = 0;
        float increment = 0.025f;
        List<MeshRenderer> meshRenderers = GetMeshRenderersToBlink();
        List<SpriteRenderer> spriteRenderers = GetSpriteRenderersToBlink();

        // Sprite colours are saved before the loop and restored by index when blinking stops.
        List<Color> originalColors = new List<Color>();
        foreach(SpriteRenderer sr in spriteRenderers)
        {
            originalColors.Add(sr.color);
        }

        // This value is tracked without clamping. Only the value written to _FillPhase is clamped,
        // so 1.1 is written as 1.
        float currentMeshAlpha = 0.0f;

        while(blink)
        {
            float colorIncrement = 0;
            if(timer < time / 2)
            {
                colorIncrement = -increment;
            }
            else if(time / 2 <= timer && timer < time)
            {
                colorIncrement = increment;
            }
            else
            {
                timer = 0;
                currentMeshAlpha = 0.0f;
            }

            ChangeSpritesColor(spriteRenderers, colorIncrement);
            currentMeshAlpha = ChangeMeshesFillAlpha(meshRenderers, currentMeshAlpha, -colorIncrement);
            timer += Time.deltaTime;
                yield return new WaitForSeconds(0.01f);
        }

        for(int i = 0; i < spriteRenderers.Count; i++)
        {
            SpriteRenderer sr = spriteRenderers[i];
            Color originalColor = i < originalColors.Count ? originalColors[i] : Color.white;
            sr.color = originalColor;
        }

        // When blinking ends, the fill phase is reset to 0 on every mesh.
        MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
        int propId = Shader.PropertyToID("_FillPhase");
        for(int j = 0; j < meshRenderers.Count; j++)
        {
            propBlock.SetFloat(propId, 0.0f);
            foreach(MeshRenderer mesh in meshRenderers)
            {
                mesh.SetPropertyBlock(propBlock);
            }
        }
    }

    private void ChangeSpritesColor(List<SpriteRenderer> spriteRenderers, float colorIncrement)
    {
        foreach(SpriteRenderer sr in spriteRenderers)
        {
            Color currentColor = sr.color;
            currentColor.r += colorIncrement;
            currentColor.g += colorIncrement;
            currentColor.b += colorIncrement;
            sr.color = currentColor;
        }
    }

    /// <summary>
    /// Writes the clamped sum to every mesh through a property block, which leaves the shared
    /// material unchanged. Returns the unclamped sum for the next step.
    /// </summary>
    private float ChangeMeshesFillAlpha(List<MeshRenderer> meshRenderers, float currentAlpha, float alphaIncrement)
    {
        MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
        int propId = Shader.PropertyToID("_FillPhase");
        currentAlpha += alphaIncrement;
        propBlock.SetFloat(propId, Mathf.Clamp(currentAlpha, 0f, 1f));

        foreach(MeshRenderer mesh in meshRenderers)
        {
            mesh.SetPropertyBlock(propBlock);
        }
        return currentAlpha;
    }

    /// <summary>
    /// If any Item children exist, only the active items without an ItemCooker blink. If there are
    /// none, every child sprite blinks.
    /// </summary>
    protected virtual List<SpriteRenderer> GetSpriteRenderersToBlink()
    {
        List<SpriteRenderer> listToReturn = new List<SpriteRenderer>();
        Item[] Items = GetComponentsInChildren<Item>();
        if(Items.Length != 0)
        {
            foreach(Item item in Items)
            {
                if(item != null && item.gameObject.activeSelf && item.GetComponent<ItemCooker>() == null)
                {
                    listToReturn.Add(item.GetComponent<SpriteRenderer>());
                }
            }
        }
        else
        {
            SpriteRenderer[] srToBlink = GetComponentsInChildren<SpriteRenderer>();
            foreach(SpriteRenderer sr in srToBlink)
            {
                listToReturn.Add(sr);
            }
        }
        return listToReturn;
    }

    /// <summary>
    /// When an order has a customer, the customer's actor replaces this object's own actor and each
    /// follower's mesh is added. This object's own mesh is added in either case.
    /// </summary>
    protected virtual List<MeshRenderer> GetMeshRenderersToBlink()
    {
        List<MeshRenderer> listToReturn = new List<MeshRenderer>();
        OrderTarget orderTarget = GetComponent<OrderTarget>();
        Actor actor = GetComponent<Actor>();
        if(orderTarget != null && orderTarget.customer != null)
        {
            actor = orderTarget.customer.GetComponent<Actor>();
            foreach(Follower fl in orderTarget.customer.followers)
            {
                listToReturn.Add(fl.GetComponent<MeshRenderer>());
            }
        }
        
        if(actor != null)
        {
            listToReturn.Add(actor.GetComponent<MeshRenderer>());
        }

        MeshRenderer myMeshRenderer = GetComponent<MeshRenderer>();
        if(myMeshRenderer != null)
        {
            listToReturn.Add(myMeshRenderer);
        }

        return listToReturn;
    }

    /// <summary>
    /// Adds this target to the operative at the index of OperativeRole, or to the main operative
    /// when that slot is null.
    /// </summary>
    public void OnBubbleCicked()
    {
        Operative operative = M.LM.operatives[(int)OperativeRole];
        if(operative == null) operative = M.LM.GetMainOperative();
        if(operative != null)
        {
            operative.AddTarget(this);
        }
    }

    /// <summary>
    /// Starts blinking and, for an order that has a customer, turns off that customer's
    /// satisfaction drop.
    /// </summary>
    public virtual void OnTargetAdded()
    {
        StartBlinking();
        OrderTarget ot = GetComponent<OrderTarget>();
        Customer c = ot == null ? null : ot.customer;
        if(c != null)
            c.AllowSatisfactionDrop(false);
    }

    /// <summary>
    /// Waits unlockDelay seconds, then activates targetToUnlock if it is inactive. A null target
    /// does nothing.
    /// </summary>
    protected virtual IEnumerator UnlockNextTarget()
    {
        yield return new WaitForSeconds(unlockDelay);
        if(targetToUnlock != null)
        {
            if(!targetToUnlock.gameObject.activeSelf)
                targetToUnlock.gameObject.SetActive(true);
        }
    }

    public virtual OperativeTarget GetTarget() { return this; }
}
