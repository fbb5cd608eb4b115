/*
 * Builds animation clip names from numeric ids and plays them on a Unity Animation component. Each
 * CrossFadeX helper picks a base number, plus a motion type for idle, walk and run. GetId turns
 * these into an id, which becomes an "anm_" name with a scene- and weapon-dependent suffix from
 * CardModel.Param. The helper stores that name through the ref parameter and hands it to
 * CrossFade. CrossFade blends when the target clip's state is mid-way and otherwise snaps to frame
 * 0 and plays. GetMotionNo and IsNormalAttackMotion read the number back out of a name.
 */
using System;

using UnityEngine;

public class Motion
{
	/// <summary>
	/// Places the motion type in the millions digits of an id; with weapon numbers below 100 and
	/// base numbers below 10000, the three fields do not overlap.
	/// </summary>
	public const int MotionTypeNumericalPositionNo = 1000000;
	/// <summary>
	/// Places the weapon number in the ten-thousands and hundred-thousands digits of an id.
	/// </summary>
	public const int WeaponNumericalPositionNo = 10000;

	/// <summary>
	/// 武器種別のアクションの番号 (GetActionNameByType). 1 is the win, as in the type animations.
	/// </summary>
	public enum Action
	{
		ResultWin = 1,		//!< 勝利
		ResultSwing = 2,	//!< 素振り
	}

	/// <summary>
	/// Base 0 with the caller's motion type; e.g. motionType 2 and a weapon whose value is 3 give
	/// id 2030000, so the name is "anm_02030000" plus the suffix.
	/// </summary>
	public static void CrossFadeIdle( Animation animation , int motionType , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  0 , motionType , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}

	/// <summary>
	/// Placements 1, 2 and 3 use bases 1, 0 and 2 with weapon 0, so both the id and the suffix
	/// lookup ignore the real weapon. Any other index falls back to the weapon-specific idle, as
	/// CrossFadeIdle does.
	/// </summary>
	public static void CrossFadeIdleForInn(int palcementIndex,  Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		int weaponTypeValue = (int)weaponType;
		switch (palcementIndex)
		{
			case 1:
				currentAnimationName = GetAnimationNameByType(1, motionType, 0, scene);
				break;
			case 2:
				currentAnimationName = GetAnimationNameByType(0, motionType, 0, scene);
				break;
			case 3:
				currentAnimationName = GetAnimationNameByType(2, motionType, 0, scene);
				break;
			default:
				currentAnimationName = GetAnimationNameByType(0, motionType, weaponTypeValue, scene);
				break;
		}



		CrossFade(animation, currentAnimationName);
	}

	/// <summary>
	/// Same name choice as CrossFadeIdleForInn, but it plays without blending or sampling frame 0,
	/// and it does nothing without a warning when the clip is absent.
	/// </summary>
	public static void PlayIdleForInn(int palcementIndex,  Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		int weaponTypeValue = (int)weaponType;
		switch (palcementIndex)
		{
			case 1:
				currentAnimationName = GetAnimationNameByType(1, motionType, 0, scene);
				break;
			case 2:
				currentAnimationName = GetAnimationNameByType(0, motionType, 0, scene);
				break;
			case 3:
				currentAnimationName = GetAnimationNameByType(2, motionType, 0, scene);
				break;
			default:
				currentAnimationName = GetAnimationNameByType(0, motionType, weaponTypeValue, scene);
				break;
		}

		Play(animation, currentAnimationName);
	}

	public static void CrossFadeWalk( Animation animation , int motionType , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  1 , motionType , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}

	/// <summary>
	/// Uses the component's own IsPlaying rather than this class's time-based IsPlaying. It builds
	/// the same base-1 name as CrossFadeWalk, so both need the same motionType to match.
	/// </summary>
	public static bool IsWalkPlaying( Animation animation , int motionType , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene )
	{
		int weaponTypeValue = (int)weaponType;

		string name = GetAnimationNameByType(  1 , motionType , weaponTypeValue , scene );
		return animation.IsPlaying( name );
	}


	public static void CrossFadeRun( Animation animation , int motionType , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  2 , motionType , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}

	/// <summary>
	/// Fixed base 201 and motion type 0, so the name depends only on weapon and scene; a weapon
	/// value of 3 gives "anm_00030201". CrossFadeSkillWaiting builds the same name.
	/// </summary>
	public static void CrossFadeCharge( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  201 , 0 , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}

	public static void CrossFadeChargeWalk( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  220 , 0 , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}

	//Special, hissatu.キャラ固有特殊スキルのモーション。
	public static void CrossFadeSpecialCharge( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  180 , 0 , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}
	public static void CrossFadeSpecialChargeWalk( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		int weaponTypeValue = (int)weaponType;

		currentAnimationName = GetAnimationNameByType(  181 , 0 , weaponTypeValue , scene );

		CrossFade( animation , currentAnimationName );
	}


	public static bool IsRunPlaying( Animation animation , int motionType , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene )
	{
		int weaponTypeValue = (int)weaponType;

		string name = GetAnimationNameByType(  2 , motionType , weaponTypeValue , scene );
		return animation.IsPlaying( name );
	}

	/// <summary>
	/// The weapon still selects the suffix, but GetAnimationNameByCommon puts 0 in the id's weapon
	/// digits, so the numeric part is "00000002" for every weapon.
	/// </summary>
	public static void CrossFadeDie( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		currentAnimationName = GetAnimationNameByCommon(  2 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}
	
	public static void CrossFadeDamage( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		currentAnimationName = GetAnimationNameByCommon(  0 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}
	
	/// <summary>
	/// Base 1 with motion type 0, the same id CrossFadeWalk builds when its motion type is 0.
	/// </summary>
	public static void CrossFadeWin( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		currentAnimationName = GetAnimationNameByType(  1 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}
	
	public static void CrossFadeDamageBlast( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		currentAnimationName = GetAnimationNameByCommon(  1 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}
	
	public static void CrossFadeStandUp( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		currentAnimationName = GetAnimationNameByType(  0 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}
	
	public static void CrossFadeStepIn( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		// Stop halts every clip on the component first, so the step-in does not blend out of the
		// previous motion.
		animation.Stop();
		currentAnimationName = GetAnimationNameByType(  2 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}

	public static void CrossFadeFaint( Animation animation , Refer.WeaponType weaponType , CardModel.Param.JobStyleScene scene , ref string currentAnimationName )
	{
		currentAnimationName = GetAnimationNameByCommon(  3 , 0 , (int)weaponType , scene );
		CrossFade( animation , currentAnimationName );
	}

	public static void CrossFadeEmergencyDetour(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByCommon(11, 0, (int)weaponType, scene);
		CrossFade(animation, currentAnimationName);
	}

	public static void CrossFadeSkillWaiting(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByType(201, 0, (int)weaponType, scene);
		CrossFade(animation, currentAnimationName);
	}

	public static void CrossFadeStandbyCannonWarp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// "_s", "_l" and "_e" are appended after the scene/weapon suffix, giving three clip names
		// that share one base and differ only in their last two characters.
		currentAnimationName = GetAnimationNameByCommon(13, 0, (int)weaponType, scene) + "_s";
		CrossFade(animation, currentAnimationName);
	}

	public static void CrossFadeLoopCannonWarp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByCommon(13, 0, (int)weaponType, scene) + "_l";
		CrossFade(animation, currentAnimationName);
	}

	public static void CrossFadeEndCannonWarp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByCommon(13, 0, (int)weaponType, scene) + "_e";
		CrossFade(animation, currentAnimationName);
	}
	
	public static void CrossFade( Animation animation ,string name )
	{
		//モーションがない場合は何もしない
		if( animation == null ) return ;
		// An absent clip only logs a warning, yet the calling helper has already written the name
		// into currentAnimationName.
		if( animation.GetClip( name ) == null )
		{
			Debug.LogWarning( "Invalid MotionName!!! : " + name);
			return ;
		}
		
		//Only CrossFade in the middle of the animation.
		if( IsPlaying( animation , name ) )
		{
			// IsPlaying here compares the target clip's state time with its length; it does not
			// check which clip is currently shown.
			animation.CrossFade( name );
		}
		else
		{
			ResetAnimation( animation , name );
		}
	}
	
	/// <summary>
	/// Has no null checks; CrossFade calls it only after confirming that the component and the clip
	/// exist.
	/// </summary>
	public static void ResetAnimation( Animation animation ,  string name )
	{
		// アニメーション再生中でない場合は、最初のアニメーションが一瞬見えるのを防ぐ為、一旦アニメーションを実行する。
		// 再生時間もリセットしておく。
		animation.gameObject.SampleAnimation( animation.GetClip( name ), 0.0f );
		animation.Play( name );
	}

	public static void Play(Animation animation, string name)
	{
		// Unlike CrossFade, an absent component or clip returns without a warning, and no frame is
		// sampled first.
		if (animation == null)
			return;
		if (animation.GetClip(name) == null)
			return;
		animation.Play(name);
	}

	public static int GetId( int animationBaseNo , int motionType , int weaponNo )
	{
		// Example: base 201, motion type 0 and weapon 3 give 201 + 0 + 30000 = 30201.
		return animationBaseNo + ( motionType * MotionTypeNumericalPositionNo ) + ( weaponNo * WeaponNumericalPositionNo );
	}

	public static string GetActionNameByCommon( int actionBaseNo , int motionType , int weaponType , CardModel.Param.JobStyleScene scene )
	{
		string actionTypeExtension = CardModel.Param.GetActionCommonExtension( (Refer.WeaponType)weaponType, scene );
		// Common names put weapon 0 into the id, so the weapon only selects the action suffix.
		return "act_" + GetId( actionBaseNo , motionType , 0 ).ToString( "00000000" ) + actionTypeExtension;
	}

	public static string GetActionNameByType( int actionBaseNo , int motionType , int weaponType , CardModel.Param.JobStyleScene scene )
	{
		string actionTypeExtension = CardModel.Param.GetActionTypeExtension( (Refer.WeaponType)weaponType, scene );
		// ToString("00000000") pads to eight digits, so id 30201 becomes "act_00030201" before the
		// suffix.
		return "act_" + GetId( actionBaseNo , motionType , weaponType ).ToString( "00000000" ) + actionTypeExtension;
	}
	
	public static string GetAnimationNameByCommon( int animationBaseNo , int motionType , int weaponNo , CardModel.Param.JobStyleScene scene )
	{
		string animationTypeExtension = CardModel.Param.GetAnimationCommonExtension( (Refer.WeaponType)weaponNo, scene );
		return "anm_" + GetId( animationBaseNo , motionType , 0 ).ToString( "00000000" ) + animationTypeExtension;
	}

	public static string GetAnimationNameByType( int animationBaseNo , int motionType , int weaponNo , CardModel.Param.JobStyleScene scene )
	{
		string animationTypeExtension = CardModel.Param.GetAnimationTypeExtension( (Refer.WeaponType)weaponNo, scene );
		return "anm_" + GetId( animationBaseNo , motionType , weaponNo ).ToString( "00000000" ) + animationTypeExtension;
	}
	
	/// <summary>
	/// モーションが再生中か
	/// </summary>
	/// <param name='current'>
	/// 再生中のモーション。NULLとかだったらfalse。
	/// </param>
	public static bool IsPlaying( Animation animation , string current) {
		//ないならfalse
		if( null == animation ) return false;
		
		//存在しないアニメならfalse
		if( string.IsNullOrEmpty( current ) ) return false;
		
		//異常なキーならfalse
		AnimationState state = animation[ current ];
		if( null == state ) return false;
		
		//時点が終端を超えているならfalse
		if( state.length <= state.time ) return false;
		
		return true;
	}

	public static bool IsNormalAttackMotion( string animName )
	{
		// Example: "anm_02030101_x" parses to 2030101, and (2030101 / 100) % 100 is 1, so it
		// counts as a normal attack.
		int no = GetMotionNo( animName );
		return IsNormalAttackMotion( no );
	}

	private static bool IsNormalAttackMotion( int motionNo )
	{
		// Only the hundreds and thousands digits matter: motion-type and weapon digits sit at
		// 10000 and above and vanish in the % 100, so any base number from 100 to 199 returns
		// true.
		return (motionNo / 100) % 100 == 1;
	}

	private static int GetMotionNo( string animName )
	{
		int ret = 0;

		// animName must not be null. A name without an underscore returns 0, which
		// IsNormalAttackMotion treats as false.
		string[] wordArray = animName.Split( '_' );
		if( wordArray.Length < 2 )
		{
			return ret;
		}
		
		string motionNoStr = wordArray[ 1 ];
		
		// TryParse sets ret to 0 on failure, so an unparsable second segment logs an error and
		// returns 0; text after the second underscore is never read.
		bool success = int.TryParse( motionNoStr , out ret );
		if( ! success )
		{
			Debug.LogError( "モーションIDパースエラー" );
		}

		return ret;
	}
}
