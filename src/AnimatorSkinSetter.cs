/*
 * The first time the object is enabled, swaps the Animator's controller for the one M.MM returns
 * for skinType, but only if the animator config lists that skin type.
 */
using UnityEngine;
using Root;

public class AnimatorSkinSetter : MonoBehaviour
{
	public Root.AnimatorSkinType skinType;

	private Animator _animator;
	private bool _skinned;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	private void OnEnable()
	{
		if(_animator == null || _skinned)
			return;

		if(M.CFG.animatorConfig != null)
			if(M.CFG.animatorConfig.animatorSkins.ContainsKey(skinType))
				_animator.runtimeAnimatorController = M.MM.GetAnimatorController(skinType);
			
		// The flag is set even when no swap happened, so later enables never retry.
		_skinned = true;
	}
}
