/*
 * Gathers the BillboardAnimation components on this object and drives which one plays. Awake hands
 * each animation the shared settings and a reference back to this manager. Start reads the armed
 * weapon's category, keeps only animations of that category, and plays the first animation.
 * CurrentAnimation switches the looping animation and stops the rest. PlayOnce plays an animation
 * through once, keeps the previous name in pendingAnimation, and restores it from
 * HandleAnimationFinished when the played animation raises OnAnimationFinished; while that is
 * active, CurrentAnimation only records the pending name.
 */
using UnityEngine;
using System.Collections;

public class BillboardAnimationManager : MonoBehaviour {
	public bool useFixedTexturePosition;
	private AudioSource audioSource;
	/// <summary>
	/// BillboardAnimation.UpdateImage indexes this array by (int)AnimationName whenever it is
	/// non-empty, so it then needs an entry for each animation name in use.
	/// </summary>
	public Material[] materials;
	private ArrayList allAnimations, animations;
	private Hashtable animationsByName;
	/// <summary>
	/// Holds a name assigned to CurrentAnimation before Start builds animationsByName; Start then
	/// plays it.
	/// </summary>
	private BillboardAnimation.AnimationName firstAnimation = BillboardAnimation.AnimationName.Idle;
	private BillboardAnimation.AnimationName currentAnimation;
	/// <summary>
	/// Maps an animation name to one caller handler; a handler registered later for the same name
	/// replaces the earlier one after calling it.
	/// </summary>
	private Hashtable playOnceHandlers = new Hashtable ();
	/// <summary>
	/// None means no animation is waiting to be restored.
	/// </summary>
	private BillboardAnimation.AnimationName pendingAnimation;
	private BillboardAnimation.AnimationFinishedHandler animationFinishedHandler;
	private bool isPlayingOnce;
	public Weapon.WeaponCategory weaponCategory = Weapon.WeaponCategory.None;
	

	// Use this for initialization
	public void Awake () {
		this.audioSource = this.GetComponent(typeof(AudioSource)) as AudioSource;
		this.allAnimations = new ArrayList();
		Component[] anims = this.GetComponents(typeof(BillboardAnimation));
		foreach(BillboardAnimation anim in anims) {
			anim.useFixedTexturePosition = this.useFixedTexturePosition;
			// UpdateImage reads manager.materials, so every animation needs this reference before
			// it first draws.
			anim.Manager = this;
			this.allAnimations.Add(anim);
		}
	}
	
	public void Start() {
		Human human = this.GetComponent(typeof(Human)) as Human;
		ArmableSurvivor survivor = this.GetComponent(typeof(ArmableSurvivor)) as ArmableSurvivor;
		if (human != null) {
			this.weaponCategory = human.Weapon == null ? Weapon.WeaponCategory.None : human.Weapon.category;
		} else if (survivor != null) {
			this.weaponCategory = survivor.Weapon == null ? Weapon.WeaponCategory.None : survivor.Weapon.category;
		}
		// currentAnimation is still None here, so PrepareAnimations stops each filtered animation
		// unless one is named None; the next line then plays firstAnimation through the setter.
		this.PrepareAnimations();
		this.CurrentAnimation = firstAnimation;
		this.animationFinishedHandler = new BillboardAnimation.AnimationFinishedHandler(HandleAnimationFinished);
	}
	
	public void ClearPendingAnimation() {
		this.isPlayingOnce = false;
		this.pendingAnimation = BillboardAnimation.AnimationName.None;
	}
	
	/// <summary>
	/// animations and animationsByName are rebuilt on each call. If two animations share a name,
	/// the later one wins in the map. Animations of other categories are disabled.
	/// </summary>
	private void PrepareAnimations() {
		// while switching weapons, we need to update the animations.
		this.animations = new ArrayList();
		foreach(BillboardAnimation anim in this.allAnimations) {
			anim.audioSource = this.audioSource;
			if (anim.weaponCategory == this.WeaponCategory) {
				this.animations.Add(anim);
				if (anim.animationName == this.currentAnimation) {
					anim.Play();
				} else {
					anim.Stop();
				}
			}
			else
			{
				anim.enabled = false;
			}
		}
		
		this.animationsByName = new Hashtable();
		foreach(BillboardAnimation anim in this.animations) {
			this.animationsByName[anim.animationName] = anim;
		}
	}
	
	public Weapon.WeaponCategory WeaponCategory {
		set {
			// Rebuilds only on a real change; the rebuild restarts the current animation through
			// Play.
			if (this.weaponCategory != value) {
				this.weaponCategory = value;
				this.PrepareAnimations();
			}
		}
		get {
			return this.weaponCategory;
		}
	}
	
	/// <summary>
	/// Returns null when the name is not in the current weapon category.
	/// </summary>
	public BillboardAnimation GetAnimation(BillboardAnimation.AnimationName name) {
		BillboardAnimation anim = null;
		if (this.animationsByName.ContainsKey(name)) {
			anim = (BillboardAnimation)this.animationsByName[name];
		}
		return anim;
	}
	
	// Update is called once per frame
	public void Update () {
	
	}
	
	public void PlayOnce(BillboardAnimation.AnimationName animation)
	{
		PlayOnce (animation, null, -1, false);
	}
	
	public void PlayOnce(BillboardAnimation.AnimationName animation, int beginFrame)
	{
		PlayOnce (animation, null, beginFrame, false);
	}
	
	public void PlayOnce(BillboardAnimation.AnimationName animation, BillboardAnimation.AnimationFinishedHandler playOnceFinishedHandler, int beginFrame, bool forceStart)
	{
		// See if we have this animation
		if (!this.animationsByName.ContainsKey(animation)) {
			Debug.LogWarning("Animation "+animation+" is missing!");
		}
		else
		{
			// Ends a play-once that is still running, so its pending animation is restored and its
			// handler fires before the new one starts.
			if (isPlayingOnce)
			{
				HandleAnimationFinished((BillboardAnimation)this.animationsByName[this.currentAnimation]);
			}
			if (playOnceFinishedHandler != null)
			{
				// The handler being replaced is still called, with the current animation passed
				// in.
				if (this.playOnceHandlers.ContainsKey(animation)) {
					((BillboardAnimation.AnimationFinishedHandler)this.playOnceHandlers[animation])((BillboardAnimation)this.animationsByName[this.currentAnimation]);
						
				}
				this.playOnceHandlers[animation] = playOnceFinishedHandler;
			}
			
			// Hookup our OnFinish method to stop the animation once playing once
			this.pendingAnimation = this.CurrentAnimation;
			((BillboardAnimation)this.animationsByName[animation]).OnAnimationFinished += this.animationFinishedHandler;
			// isPlayingOnce is false at this point, so the setter really switches. The Reset below
			// restarts from beginFrame even when the name did not change; a negative beginFrame
			// means minFrame.
			this.CurrentAnimation = animation;
			((BillboardAnimation)this.animationsByName[this.currentAnimation]).Reset(beginFrame);
			// Set only after switching; set earlier, the setter above would only have recorded a
			// pending name.
			this.isPlayingOnce = true;
		}
	}
	
	public void UpdateAllImages() {
		foreach(BillboardAnimation anim in this.animationsByName.Values) {
			anim.UpdateImage();
		}
	}
	
	private void HandleAnimationFinished(BillboardAnimation finishedBillboardAnimation) {
		if (this.pendingAnimation != BillboardAnimation.AnimationName.None) {
			// Detaches itself, so the restored looping animation does not call back here again.
			// isPlayingOnce is cleared before CurrentAnimation is assigned, so the assignment
			// plays the animation.
			finishedBillboardAnimation.OnAnimationFinished -= this.animationFinishedHandler;
			this.isPlayingOnce = false;
			this.CurrentAnimation = this.pendingAnimation;
			this.pendingAnimation = BillboardAnimation.AnimationName.None;
		}
		if (this.playOnceHandlers.ContainsKey(finishedBillboardAnimation.animationName))
		{
			((BillboardAnimation.AnimationFinishedHandler)this.playOnceHandlers[finishedBillboardAnimation.animationName])(finishedBillboardAnimation);
			// Each registered handler fires once.
			this.playOnceHandlers.Remove(finishedBillboardAnimation.animationName);
		}
	}
	
	public BillboardAnimation.AnimationName CurrentAnimation {
		set {
			if (this.animationsByName == null) {
				this.firstAnimation = value;
			}
			else if (!this.animationsByName.ContainsKey(value)) {
				Debug.LogWarning("Animation "+value+" is missing!");
			}
			else if (this.isPlayingOnce)
			{
				this.pendingAnimation = value;
			}
			else {
				bool animationHasChanged = (this.currentAnimation != value);
				this.currentAnimation = value;
				if (animationHasChanged) {
					BillboardAnimation animation = (BillboardAnimation)this.animationsByName[this.currentAnimation];					
					// stop the rest
					foreach(BillboardAnimation a in this.animations) {
						if (a != animation) {
							a.Stop();
						}
					}
					// start this one
					animation.Play();
				}
			}
		}
		get {
			return this.currentAnimation;
		}
	}
	
	/// <summary>
	/// Same rules as CurrentAnimation, except the new animation is not played. Only the others are
	/// stopped, so the new one keeps its enabled state and its frame.
	/// </summary>
	public BillboardAnimation.AnimationName CurrentAnimationNoPlay {
		set {
			if (this.animationsByName == null) {
				this.firstAnimation = value;
			}
			else if (!this.animationsByName.ContainsKey(value)) {
				Debug.LogWarning("Animation "+value+" is missing!");
			}
			else if (this.isPlayingOnce)
			{
				this.pendingAnimation = value;
			}
			else {
				bool animationHasChanged = (this.currentAnimation != value);
				this.currentAnimation = value;
				if (animationHasChanged) {
					BillboardAnimation animation = (BillboardAnimation)this.animationsByName[this.currentAnimation];					
					// stop the rest
					foreach(BillboardAnimation a in this.animations) {
						if (a != animation) {
							a.Stop();
						}
					}
				}
			}
		}
		get {
			return this.currentAnimation;
		}
	}
}
