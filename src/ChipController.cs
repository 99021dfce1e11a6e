/*
 * Controls one chip's look and taps: a main tk2d sprite, optional additional and aura sprites, a
 * mask mesh and DOTween animators. Create instantiates the DefaultChip prefab, assigns the palette
 * and calls SetId. A negative id hides the chip and removes its collider, while any other id shows
 * it, re-adds the collider after 0.1 s and colors it with palette[id]. UpdateColor uses playState,
 * which SetAnimationState sets, to switch between the main sprite and the on-base sprite.
 * Chameleon mode swaps to a larger white "chameleon" sprite and keeps the real color in
 * savedMainColor so that SwapToNormal can restore it.
 */
using UnityEngine;

using System.Collections.Generic;

public class ChipController : MonoBehaviour
{
	/// <summary>
	/// An alpha byte out of 255 (about 27%) that UpdateColor applies to the additional sprites.
	/// </summary>
	public const int	ADDITIONAL_ALPHA		= 70 ;

	public 	GameObject		mainSprite;
	public 	GameObject		mainOnBaseSprite;
	public	GameObject[]	animationControllers;
	public	tk2dSprite[]	additionalSprites;
	public	tk2dSprite[]	auraSprites;
	public	GameObject 		mask;

	private bool			isChameleon				= false;

	private int 			id;
	private List<Color> 	palette;
	private tk2dSprite      colorSprite;
	private Color 			mainColor;
	private Color 			inactiveColor;
	private Color			chameleonMainColor;
	/// <summary>
	/// The color to return to when leaving chameleon mode, so the white chameleon color never
	/// replaces the chip's real color.
	/// </summary>
	private Color			savedMainColor;

	private bool 			playState;
	private bool			isActive;

	/// <summary>
	/// Captured in Awake so that a collider destroyed by a negative SetId can be re-created with
	/// the same radius.
	/// </summary>
	private float			colliderRadius;

	/// <summary>
	/// Captured before any chameleon enlargement, so SwapToNormal can restore the original scale
	/// exactly.
	/// </summary>
	private Vector3			baseMainScale;
	private Vector3			baseAdditionalScale;

	// Use this for initialization
	void Awake() 
	{
		colorSprite								= mainSprite.GetComponent<tk2dSprite>();
		mainColor 								= GameGrid.BASE_CHIP_COLOR ;
		savedMainColor							= mainColor;

		// Base color without alpha
		inactiveColor	 							= new Color32( 255, 255, 255, ADDITIONAL_ALPHA ) ;
		chameleonMainColor							= new Color32( 255, 255, 255, 255 ) ;
		colorSprite.color					   		= mainColor;

		// Save scale to base
		baseMainScale					= colorSprite.scale;

		if ( additionalSprites != null )
		{
			// Only the first additional sprite's scale is stored, and every additional sprite is
			// later given that one value.
			baseAdditionalScale				= additionalSprites[0].scale;
		}
		else
		{
			baseAdditionalScale				= Vector3.one;
		}

		playState	 = false;

		// Restore aura
		UpdateAura( false );

		isChameleon = false;
		// Read here, before SetId can destroy the collider.
		colliderRadius = GetComponent<CircleCollider2D>().radius ;

		// Cleat mesh
		mask.GetComponent<MeshFilter>().mesh.Clear();
	}

	// Update is called once per frame
	void Update()
	{	
	}

	public void	 SetId( int id )
	{
		this.id = id;
		// A negative id hides every renderer, the mask and the on-base sprite, and destroys the
		// collider so the chip cannot receive OnMouseDown.
		if ( id < 0 )
		{
			( colorSprite ).enabled = false;
			( colorSprite ).GetComponent<Renderer>().enabled = false;

			CircleCollider2D circleCollider2D = GetComponent<CircleCollider2D>();
			if ( circleCollider2D != null )
			{
				Destroy( circleCollider2D );
			}

			if ( additionalSprites != null )
			{
				for ( int i = 0; i < additionalSprites.Length; i++ )
				{
					( additionalSprites[i] ).GetComponent<Renderer>().enabled = false;
				}
			}

			mask.SetActive( false );
			mainOnBaseSprite.SetActive( false );
		}
		else
		{
			( colorSprite ).enabled = true;
			( colorSprite ).GetComponent<Renderer>().enabled = true;

			// The collider is re-added through GlobalActions after 0.1 s. The this == null test
			// uses Unity's destroyed-object comparison to skip a chip destroyed in the meantime. A
			// collider is added only when none exists, so repeated calls do not stack colliders.
			GlobalActions.Instance.InvokeWithDelay( () =>
			{
				if ( this == null )
				{
					return;
				}

				if ( GetComponent<CircleCollider2D>() == null )
				{
					gameObject.AddComponent<CircleCollider2D>();
					GetComponent<CircleCollider2D>().radius = colliderRadius;
				}
			}, GlobalActions._wait0dot1Second );

			if ( additionalSprites != null )
			{
				for ( int i = 0; i < additionalSprites.Length; i++ )
				{
					( additionalSprites[i] ).GetComponent<Renderer>().enabled = true;
				}
			}

			// The palette is indexed by id, so id must be below palette.Count. savedMainColor is
			// set too, so leaving chameleon mode returns to this palette color.
			if ( palette != null && palette.Count > 0 )
			{
				savedMainColor = palette[id];
				UpdateColor( palette[id] );
			}
		}

		name = string.Format( "chip id{0}", this.id );
	}

	public bool IsChameleon
	{
		get { return isChameleon; }
		set
		{
			isChameleon = value;
			if ( isChameleon )
			{
				SwapToChameleon();
			}
			else
			{
				SwapToNormal();
			}
		}
	}

	public bool IsAuraActive
	{
		get { return isActive; }
	}

	public void UpdateColor( Color curColor )
	{
		mainColor	  = curColor;

		// Update mask
        mask.GetComponent<Renderer>().material.SetColor( "_InnerColor", mainColor );

		colorSprite.color = mainColor;
		Color noAlphaColor = mainColor;
		// Keeps the color's RGB but gives it the 70/255 alpha. Each additional sprite tweens to
		// this color over 1 s.
		noAlphaColor.a = inactiveColor.a;
		if ( additionalSprites != null )
		{
			// The mask and sprite visibility switches run inside this loop, so a chip without
			// additional sprites only gets its main color and mask color changed.
			for ( int i = 0; i < additionalSprites.Length; i++ )
			{
				if ( playState )
				{
					// While playing, every additional sprite is shown, and the mask and main
					// sprite are hidden in favor of mainOnBaseSprite.
					additionalSprites[i].gameObject.SetActive( true );
					mask.SetActive( false );
					mainSprite.SetActive( false );
					mainOnBaseSprite.SetActive( true );

					( additionalSprites[i] ).DOColor( noAlphaColor, 1.0f );
				}
				else
				{
					// When idle, only the first additional sprite stays visible, and the mask
					// returns only outside chameleon mode.
					if ( i != 0 )
					{ 
						additionalSprites[i].gameObject.SetActive( false );
					}

					if ( !isChameleon )
					{
						mask.SetActive( true );
					}

					mainSprite.SetActive( true );
					mainOnBaseSprite.SetActive( false );
					( additionalSprites[i] ).DOColor( noAlphaColor, 1.0f );
				}
			}
		}
	}

	/// <summary>
	/// Dividing by 0.75 enlarges the sprites by a third, for example a scale of 1 becomes about
	/// 1.333. The current color is saved before the chip turns white.
	/// </summary>
	public void SwapToChameleon()
	{
		tk2dSpriteCollectionData collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>( "theme_default" );

		if ( colorSprite != null )
		{
			colorSprite.SetSprite( collection, "chameleon" );
			colorSprite.scale							= baseMainScale / 0.75f;
		}

		if ( additionalSprites != null )
		{
			for ( int i = 0; i < additionalSprites.Length; i++ )
			{
				additionalSprites[i].SetSprite( collection, "chameleon" );
				additionalSprites[i].scale 					= baseAdditionalScale / 0.75f;
			}
		}

		savedMainColor = mainColor;
		UpdateColor( chameleonMainColor );

		mask.SetActive( false );
	}

	/// <summary>
	/// Restores the tile_circle sprite, the base scales and the saved color. The mask reappears
	/// unless Id is -1.
	/// </summary>
	public void SwapToNormal()
	{
		tk2dSpriteCollectionData collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>( "theme_default" );

		if ( colorSprite != null )
		{
			colorSprite.SetSprite( collection, "tile_circle" );
			colorSprite.scale							= baseMainScale;
		}

		if ( additionalSprites != null )
		{
			for ( int i = 0; i < additionalSprites.Length; i++ )
			{
				additionalSprites[i].SetSprite( collection, "tile_circle" );
				additionalSprites[i].scale 					= baseAdditionalScale;
			}
		}

		UpdateColor( savedMainColor );

		mask.SetActive( Id != -1 );
	}

	public int Id
	{
		get	{ return id;	}
	}

	public Vector3 Scale
	{
		get { return transform.localScale; }
	}

	public static ChipController Create( Vector2 pos, GameObject parent, int id = 0, List<Color> aPal = null )
	{
		// The palette is assigned before SetId because SetId reads it to pick the color. parent
		// must be non-null.
		GameObject 			prefab 	= Resources.Load( "DefaultChip" ) as GameObject;
		GameObject 			go 	  	= GameObject.Instantiate( prefab );
		ChipController 		chip  	= go.GetComponent(typeof(ChipController)) as ChipController;

        chip.transform.SetParent( parent.transform );

		chip.palette = aPal;
		chip.SetId( id );

		return chip;
	}

	public void UpdateSize( Vector3 scale )
	{
		// Divides by 45, so a scale of (90, 90, 45) gives a localScale of (2, 2, 1).
		var newScale		= scale / 45f;
		transform.localScale = newScale;
	}

	public void SetAnimationState( bool playState )
	{
		if ( animationControllers != null )
		{
			// Nothing happens when the state is unchanged or there are no animation controllers.
			if ( playState == this.playState )
			{
				return;
			}

			this.playState = playState;

			for ( int i = 0; i < animationControllers.Length; i++ )
			{
				DG.Tweening.DOTweenAnimation animator = animationControllers[i].GetComponent<DG.Tweening.DOTweenAnimation>();

				if ( playState == true )
				{
					( animator ).DOPlayById( "start_move" );

				}
				else
				{
					// Stopping pauses each animator and rewinds it to its start pose.
					animator.DOPause();
					animator.DORewind();
				}
			}

			// The color is saved only outside chameleon mode, so the white chameleon color is
			// never stored. UpdateColor then reapplies the current color so that the sprite
			// visibility follows the new playState.
			if ( !isChameleon )
			{
				savedMainColor = mainColor;
			}

			UpdateColor( mainColor );
		}
	}

	/// <summary>
	/// Pauses whatever is running on the animator and starts the tween with id "free_movement".
	/// </summary>
	public void StartInfiniteMoveAnimation( DG.Tweening.DOTweenAnimation animator )
	{
		( animator ).DOPause();
		( animator ).DOPlayById( "free_movement" );
	}

	public void UpdateAura( bool isActive )
	{
		this.isActive			= isActive;
		if ( auraSprites != null )
		{
			for ( int i = 0; i < auraSprites.Length; i++ )
			{
				( auraSprites[i].gameObject ).SetActive( isActive );
			}
		}
	}

	/// <summary>
	/// Unity calls this for a click over the chip's collider. The chip becomes GameManager's active
	/// object only while its aura is shown.
	/// </summary>
	public void OnMouseDown()
	{
		if ( IsAuraActive )
		{
			GameManager.Instance.ActiveObject = gameObject;
		}
	}
}
