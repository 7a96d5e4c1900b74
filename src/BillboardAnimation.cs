using UnityEngine;

public class BillboardAnimation : MonoBehaviour {
	public delegate void AnimationFinishedHandler(BillboardAnimation finishedBillboardAnimation);
	public delegate void AnimationSoundHandler(BillboardAnimation soundingBillboardAnimation);
	public event AnimationFinishedHandler OnAnimationFinished;
	public event AnimationSoundHandler OnAnimationSoundPlaying;
	
	
	internal AudioSource audioSource;
	private BillboardAnimationManager manager;
	private float timePerFrame, previousFrameSwitchTime;
	private int currentFrame;
	private Biped biped;
	private ScreenFacing screenFacing;
	private Vector2 textureFrameSize;
	private bool hasPlayedSound;
	private int numFramesPerRow;
	private int numRows;
	private MeshFilter meshFilter;
	
	public Vector2 fixedTexturePosition;
	public bool useFixedTexturePosition;
	public int soundFrame;
	public Weapon.WeaponCategory weaponCategory = Weapon.WeaponCategory.None;
	public Texture2D animationFramesAtlas;
	public AnimationName animationName;
	public int minFrame, maxFrame;
	public AudioClip audioClip;
	public float frameSizePixels;
	public float framesPerSecond = 12;
	
	public bool ignoreFacing;
	public bool clampToEnd;
	
	public enum AnimationName : int {
		None,
		Idle,
		Move,
		MoveFast,
		Shoot,
		Reload,
		Die,
		Dead,
		Maul,
		AttackObstacle,
		PrepareToClimb,
		ClimbOver,
		Throw,
		StandLeftRight,
		StandLeftEnd,
		Max
	}
	
	public enum ScreenFacing : int {
		North,
		Northeast,
		East,
		Southeast,
		South,
		Southwest,
		West,
		Northwest
	}
	
	private Vector2[] uvs = new Vector2[4];
	
	public void Awake()
	{
		if (this.animationFramesAtlas == null) {
			Debug.LogError("Missing texture for BillboardAnimation on "+gameObject.name);
		}
		
		if (this.frameSizePixels == 0) {
			this.frameSizePixels = this.animationFramesAtlas.width / 16;
		}
		
		this.numFramesPerRow = (int)((this.animationFramesAtlas.width + 0.0001f) / this.frameSizePixels);
		
		if (this.numFramesPerRow == 0) { Debug.LogError("Texture atlas is invalid or not assigned on "+gameObject.name+" "+this.animationName); }
		
		
		this.timePerFrame = 1.0f / this.framesPerSecond;
		this.previousFrameSwitchTime = -1;
		
		this.biped = (Biped)GetComponent(typeof(Biped));
		
		this.textureFrameSize.x = 1.0f / (this.animationFramesAtlas.width/this.frameSizePixels);
		this.textureFrameSize.y = 1.0f / (this.animationFramesAtlas.height/this.frameSizePixels);
		
		this.numRows = (int)((this.animationFramesAtlas.height + 0.0001f) / this.frameSizePixels);
		
		if (this.minFrame == 0 && this.maxFrame == 0) {
			this.minFrame = 0;
			this.maxFrame = 31;
		}
	}
	
	// Use this for initialization
	public void Start () {
		
	}
	
	public BillboardAnimationManager Manager {
		set {
			this.manager = value;
		}
	}
	
	// Update is called once per frame
	public void Update () {
		if((Time.time - this.previousFrameSwitchTime) >= this.timePerFrame)
		{
			this.AdvanceFrame();
		}
	}
	
	public void Play()
	{
		this.enabled = true;
		this.hasPlayedSound = false;
		this.currentFrame = this.minFrame - 1;
		this.AdvanceFrame();
	}
	
	public void Stop()
	{
		this.enabled = false;
	}
	
	public void Reset(int beginFrame)
	{
		this.hasPlayedSound = false;
		this.currentFrame = beginFrame < 0 ? this.minFrame - 1 : beginFrame - 1;
		this.AdvanceFrame();
	}
	
	public void UpdateImage() {
		// only update the mesh if we have a valid number of frames
		if (this.numFramesPerRow > 0) {
			// if we have a Biped, then we should update our ScreenFacing based on the new facing.
			if (this.ignoreFacing) {
				this.screenFacing = ScreenFacing.North;
			} else if (this.biped != null) {
				float facing = Quaternion.LookRotation(this.biped.Facing).eulerAngles.y;

				facing += 52;
				facing %= 360;
				for (; facing < 0; facing += 360);
				
				float actualFacing;
				
				if (facing > 337.5f || facing < 22.5f) {
					actualFacing = 0;
				}
				else
				{
					actualFacing = (facing+22.5f)/45.0f;
				}
				
				if (actualFacing == 0) {
					this.screenFacing = ScreenFacing.North;
				} else if(actualFacing >= 7) {
					this.screenFacing = ScreenFacing.Northwest;
				} else if(actualFacing >= 6) {
					this.screenFacing = ScreenFacing.West;
				} else if(actualFacing >= 5) {
					this.screenFacing = ScreenFacing.Southwest;
				} else if(actualFacing >= 4) {
					this.screenFacing = ScreenFacing.South;
				} else if(actualFacing >= 3) {
					this.screenFacing = ScreenFacing.Southeast;
				} else if(actualFacing >= 2) {
					this.screenFacing = ScreenFacing.East;
				} else if(actualFacing >= 1) {
					this.screenFacing = ScreenFacing.Northeast;
				}
			}
			
			Vector2 textureOffset = new Vector2 (0, 0);
			if (this.useFixedTexturePosition) {
				textureOffset = this.fixedTexturePosition;
			} else {
				// determine the row in the texture to use, dependent upon screen facing (basically, how many rows are there?) and the screen facing
				if (this.ignoreFacing) {
					textureOffset.y = this.textureFrameSize.y * 7;
				} else if (this.numRows == 16) {
					if (this.screenFacing == ScreenFacing.Northwest) {
						textureOffset.y = this.textureFrameSize.y * 1;
					} else if (this.screenFacing == ScreenFacing.West) {
						textureOffset.y = this.textureFrameSize.y * 3;
					} else if (this.screenFacing == ScreenFacing.Southwest) {
						textureOffset.y = this.textureFrameSize.y * 5;
					} else if (this.screenFacing == ScreenFacing.South) {
						textureOffset.y = this.textureFrameSize.y *7;
					} else if (this.screenFacing == ScreenFacing.Southeast) {
						textureOffset.y = this.textureFrameSize.y *9;
					} else if (this.screenFacing == ScreenFacing.East) {
						textureOffset.y = this.textureFrameSize.y *11;
					} else if (this.screenFacing == ScreenFacing.Northeast) {
						textureOffset.y = this.textureFrameSize.y *13;
					} else if (this.screenFacing == ScreenFacing.North) {
						textureOffset.y = this.textureFrameSize.y *15;
					} else {
						Debug.LogError("Unknown screen facing!");
					}
				} else {
					Debug.LogError("Unhandled number of frame rows in atlas on "+gameObject.name+"!");
				}

				// now it's time to advance to the next row, in the case where the texture has many rows of frames (e.g., the atlas is not a square texture)
				if (this.currentFrame > this.numFramesPerRow-1) {
					textureOffset.y -= this.textureFrameSize.y;
				}

				textureOffset.x = (this.currentFrame % this.numFramesPerRow) * (1.0f/this.numFramesPerRow);
				
		
				// this is just a debug case that shouldn't ever actually happen
				if (textureOffset.x < 0 || textureOffset.y < 0) {
					Debug.LogWarning("Negative tex offset of "+textureOffset.x+","+textureOffset.y+" on "+gameObject.name + " animation "+this.animationName);
					Debug.LogWarning("currentFrame = "+this.currentFrame + " numFramesPerRow = "+this.numFramesPerRow + " textureFrameSize = "+this.textureFrameSize + " screenFacing = "+this.screenFacing);
				}
			
				// somtimes our math is floated just a bit above 1.  This should only happen with minor float imprecision,
				// so we'll just log it in case we get wonky graphics.
				if (textureOffset.x >= 0.999f || textureOffset.y >= 0.999f) {
					Debug.LogWarning("Overflow tex offset on "+gameObject.name + " animation "+this.animationName+"offset.x = "+textureOffset.x + " offset.y = "+textureOffset.y);
				}
			}
			
			// update the material, in case it's different
			if (manager.materials != null && manager.materials.Length > 0) {
				// switch materials
				this.GetComponent<Renderer>().sharedMaterial = manager.materials[(int)this.animationName];
			}
			
			// update the texture because it could have changed
			this.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex",this.animationFramesAtlas);
			
			// calculate the UV coordinates.
			if (this.meshFilter == null)
				this.meshFilter = (MeshFilter)(GetComponent(typeof(MeshFilter)));
			
			if (meshFilter.mesh.vertices.Length == 4) {
				// top right
				this.uvs[0].x = textureOffset.x + this.textureFrameSize.x;
				this.uvs[0].y = textureOffset.y + this.textureFrameSize.y;

				// top left
				this.uvs[1].x = textureOffset.x;
				this.uvs[1].y = textureOffset.y + this.textureFrameSize.y;

				// bottom left
				this.uvs[2].x = textureOffset.x;
				this.uvs[2].y = textureOffset.y;

				// bottom right
				this.uvs[3].x = textureOffset.x + this.textureFrameSize.x;
				this.uvs[3].y = textureOffset.y;
				
				// update the mesh
				this.meshFilter.mesh.uv = this.uvs;
			}
		} else {
			Debug.LogWarning("Texture atlas is invalid or not assigned on "+gameObject.name+" "+this.animationName);
		}
	}
	
	private void AdvanceFrame()
	{
		// go to the next frame, and loop around when we need to
		if((++this.currentFrame) == this.maxFrame+1)
		{
			this.hasPlayedSound = false;
			
			this.currentFrame = clampToEnd ? maxFrame : minFrame;
			
			if (this.OnAnimationFinished != null) {
				this.OnAnimationFinished(this);
			}
		}


		if (this.currentFrame >= this.soundFrame && this.audioSource != null && this.audioClip != null && !this.hasPlayedSound)
		{
			this.hasPlayedSound = true;
			this.audioSource.PlayOneShot(this.audioClip);
			if (this.OnAnimationSoundPlaying != null) {
				this.OnAnimationSoundPlaying(this);
			}
		}
		
		this.previousFrameSwitchTime = Time.time;
		
		this.UpdateImage();
	}
}
