using UnityEngine;

/// <summary>
/// 声音控制：背景音乐和音效，切换场景时不销毁
/// </summary>
public class SoundControler : MonoBehaviour
{
    static SoundControler _instance;
    AudioSource _music;
    AudioSource _sound;

    public static SoundControler Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("SoundControler");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<SoundControler>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _music = gameObject.AddComponent<AudioSource>();
        _music.loop = true;
        _music.volume = Setting.BGMVolume;
        _sound = gameObject.AddComponent<AudioSource>();
    }

    public float MusicVolumn
    {
        get { return _music.volume; }
    }

    public void SetMusicVolumn(float volumn)
    {
        _music.volume = volumn;
    }

    public void PlaySound(SoundTypeEnum type)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + type);
        if (IsMusic(type))
        {
            if (_music.clip == clip && _music.isPlaying)
            {
                return;
            }
            _music.clip = clip;
            _music.Play();
        }
        else if (Setting.IsFXOpen)
        {
            _sound.PlayOneShot(clip, Setting.BGSVolume);
        }
    }

    static bool IsMusic(SoundTypeEnum type)
    {
        return type == SoundTypeEnum.Main || type == SoundTypeEnum.Combat || type == SoundTypeEnum.Boss
            || type == SoundTypeEnum.Niu_BGM || type == SoundTypeEnum.PVPBGM;
    }
}
