using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// サウンド管理.
/// Keeps what plays (the BGM and the one before it, looping SEs, the last jingle and voice) and
/// the volumes; there is no audio output, so nothing is heard.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public enum BGM
	{
		None = 0,
		Title,
		Menu,
		Area,
		Song,
		Gacha,
		Gacha_C,
		Gacha11_C,
		Gacha_W,
		Gacha_W_Five,
		Gacha_W_Ten,
		Music29,
	}

	public enum SE
	{
		None = 0,
		decide,
		box,
		get1,
		gold,
		count,
		recover,
		guard,
		damage,
		dead,
		ineffective,
		build,
		strengthen,
		evolution,
		ev_strengthen,
		ev_evolution,
		result_star,
		result_slide_card,
		weapongacha,
		weapongacha_five,
		weapongacha_ten,
		bukigacha_open,
		charagacha_lowrare,
		skill_cam,
		skill_ch_mo1,
		skill_ch_mo2,
		skill_ch_mo3,
		sword_hit_small,
		sword_hit_large,
		hammer_hit_small,
		hammer_hit_large,
		lance_hit_small,
		lance_hit_large,
		magic_hit_small,
		magic_hit_large,
		shield,
		shield_break,
		floor_switch_valid,
		enchant_speedUp,
		enchant_speedDown,
		spo_001,
		MonitoringCameraSpawn,
		se_as_00010180_0,
		se_as_00050180_0,
		se_as_00050180_1,
		se_as_00050180_2,
		se_as_00070004_1,
	}

	public enum JINGLE
	{
		Victory,
		Challenge,
		Missionstart,
		Rankup,
		Levelup_love,
		Result_itemget,
		Build_lvup,
		Build_done,
	}

	/// <summary>
	/// ボイスの種類. The numbers are those the character data use.
	/// </summary>
	public enum VoiceType
	{
		Join = 0,
		Greet1,
		Greet2,
		Greet3,
		Greet4,
		Greet5,
		Attack1,
		Attack2,
		Skill,
		Damage1,
		Damage2,
		Damage3,
		Die,
		Win,
		Start,
		Return,
		Rest,
		Happy,
		Sad,
		Appear,
		Compose,
		EventVoice,
	}

	//!< ボイスのアセットパス ({0}: card id, {1}: voice type).
	const string VoiceAssetPath = "Sound/Voice/{0:D8}/vo_{0:D8}_{1}.ogg";

	//!< 今の BGM.
	public BGM m_LastBgmIndex = BGM.None;
	//!< 一つ前の BGM.
	public BGM m_PrevBgmIndex = BGM.None;
	//!< 今の BGM の名前 (also for names that are no BGM member).
	string m_BgmName = string.Empty;
	bool m_IsPlayingBGM = false;
	bool m_IsLoopBGM = false;

	//!< ループ再生中の SE.
	List<string> m_LoopSEs = new List<string>();
	//!< 最後に鳴らした SE, ジングル, ボイス.
	string m_LastSE = string.Empty;
	JINGLE? m_LastJingle = null;
	string m_LastVoice = string.Empty;

	//!< 音量: the config's (GlobalDataManager.m_Config), which the options show and the save data keeps.
	float m_VolumeBGM { get { return Singleton<GlobalDataManager>.I.m_Config.volumeBgm; } set { Singleton<GlobalDataManager>.I.m_Config.volumeBgm = value; } }
	float m_VolumeSE { get { return Singleton<GlobalDataManager>.I.m_Config.volumeSe; } set { Singleton<GlobalDataManager>.I.m_Config.volumeSe = value; } }
	float m_VolumeVoice { get { return Singleton<GlobalDataManager>.I.m_Config.volumeVoice; } set { Singleton<GlobalDataManager>.I.m_Config.volumeVoice = value; } }

	//!< ボイスのアセットパス.
	public static string GetAssetVoicePath(int cardId, VoiceType type)
	{
		return string.Format(VoiceAssetPath, cardId, type);
	}

	//!< そのキャラの全ボイスのアセットパス.
	public static List<string> GetAssetVoicePaths(int cardId)
	{
		List<string> paths = new List<string>();
		foreach (VoiceType type in Enum.GetValues(typeof(VoiceType)))
		{
			paths.Add(GetAssetVoicePath(cardId, type));
		}
		return paths;
	}

	/// <summary>
	/// BGM 再生. The same BGM is not restarted unless isForce; the BGM it replaces becomes
	/// m_PrevBgmIndex. onEnd runs when a BGM that does not loop has played.
	/// </summary>
	public void Play(BGM bgm, bool isLoop = true, Action onEnd = null, bool isForce = false)
	{
		Play(bgm.ToString(), isLoop, onEnd, isForce);
	}

	public void Play(string bgmName, bool isLoop = true, Action onEnd = null, bool isForce = false)
	{
		if (m_IsPlayingBGM && m_BgmName == bgmName && !isForce)
		{
			return;
		}
		BGM bgm;
		bool isKnown = Enum.TryParse<BGM>(bgmName, out bgm) && Enum.IsDefined(typeof(BGM), bgm);
		if (!isKnown)
		{
			bgm = BGM.None;
		}
		if (bgm != m_LastBgmIndex)
		{
			m_PrevBgmIndex = m_LastBgmIndex;
		}
		m_LastBgmIndex = bgm;
		m_BgmName = bgmName;
		m_IsLoopBGM = isLoop;
		m_IsPlayingBGM = isKnown ? (bgm != BGM.None) : !string.IsNullOrEmpty(bgmName);
		if (!isLoop && onEnd != null)
		{
			// No sound plays, so a one-shot BGM ends at once.
			onEnd();
		}
	}

	/// <summary>
	/// SE 再生. pitch shifts the pitch (0: as is).
	/// </summary>
	public void Play(SE se, bool isLoop = false, float pitch = 0f)
	{
		if (se == SE.None)
		{
			return;
		}
		PlaySE(se.ToString(), isLoop, pitch, false);
	}

	/// <summary>
	/// SE 再生 by name. isVoice plays it at the voice volume.
	/// </summary>
	public void PlaySE(string seName, bool isLoop = false, float pitch = 0f, bool isVoice = false)
	{
		if (string.IsNullOrEmpty(seName))
		{
			return;
		}
		if ((isVoice ? m_VolumeVoice : m_VolumeSE) <= 0f)
		{
			return;
		}
		m_LastSE = seName;
		if (isLoop && !m_LoopSEs.Contains(seName))
		{
			m_LoopSEs.Add(seName);
		}
	}

	//!< ループ SE を全て止める.
	public void StopSELoop()
	{
		m_LoopSEs.Clear();
	}

	//!< ジングル再生.
	public void Play(JINGLE jingle, bool isLoop = false)
	{
		m_LastJingle = jingle;
	}

	//!< ボイス再生 (the clip as given).
	public void PlayVoice(AudioClip clip)
	{
		if (clip == null || m_VolumeVoice <= 0f)
		{
			return;
		}
		m_LastVoice = clip.name;
	}

	//!< キャラのボイス再生.
	public void PlayVoice(int cardId, VoiceType type)
	{
		if (m_VolumeVoice <= 0f)
		{
			return;
		}
		m_LastVoice = GetAssetVoicePath(cardId, type);
	}

	/// <summary>
	/// キャラのボイスを読み込む; the voice stays with the SoundManager until ClearAudioCache.
	/// </summary>
	public IEnumerator LoadAsyncVoice(int cardId, VoiceType type, Action<AssetModel> onComplete)
	{
		return Singleton<ResourceManager>.I.LoadAsync(GetAssetVoicePath(cardId, type), this, onComplete);
	}

	/// <summary>
	/// BGM 停止 (fading out over fadeTime seconds; with no sound the stop is at once).
	/// </summary>
	public void StopBGM(float fadeTime)
	{
		m_IsPlayingBGM = false;
	}

	//!< 止めた BGM を再開.
	public void ResumeBGM()
	{
		if (m_LastBgmIndex != BGM.None || (!string.IsNullOrEmpty(m_BgmName) && m_BgmName != BGM.None.ToString()))
		{
			m_IsPlayingBGM = true;
		}
	}

	public bool IsPlayingBGM()
	{
		return m_IsPlayingBGM;
	}

	public void ChangeBGMVolume(float volume)
	{
		m_VolumeBGM = volume;
	}

	public void ChangeSEVolume(float volume)
	{
		m_VolumeSE = volume;
	}

	public void ChangeVoiceVolume(float volume)
	{
		m_VolumeVoice = volume;
	}

	//!< 読み込んだボイスを解放.
	public void ClearAudioCache()
	{
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
