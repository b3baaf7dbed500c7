/*
 * Plays the game's music and sound effects through one scene-wide Audio component, reached by
 * static methods that dereference ms_instance, so Awake must run before any of them. Awake also
 * creates two music sources. playMusic swaps these sources so that the new clip starts at zero
 * volume, and Update cross-fades the two while the fade alarm runs. Sound effects use a pool of at
 * most 20 sources, which getSource grows lazily and reuses once a source is idle. Per-race clip
 * sets are indexed by Skill value, and random picks are available for pawn select and move sounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class RaceClips
{
    public Skill                name;
    
    public AudioClip            track               = null;
    public AudioClip            menu_select         = null;
    public AudioClip            hero_power          = null;
    public AudioClip            hero_activate       = null;
    /// <summary>
    /// getRandomClip picks from these arrays, so each must hold at least one clip for any race it
    /// is asked about.
    /// </summary>
    public AudioClip[]          pawn_move           = null;
    public AudioClip[]          pawn_select         = null;
}

public class Audio : MonoBehaviour
{
    /// <summary>
    /// One entry per race, sized by the integer value of Skill.neutral; getClips indexes it
    /// directly with the race value.
    /// </summary>
    public RaceClips[]          m_raceClips         = new RaceClips[(int)Skill.neutral];


    public AudioClip            m_menu_track_1      = null;

    public AudioClip            m_map_track_1      = null;
    public AudioClip            m_blank_track_1     = null;

    public AudioClip            m_capture_single    = null;
    public AudioClip            m_capture_multiple  = null;
    public AudioClip            m_capture_lots      = null;

    public AudioClip            m_fixing            = null;
    public AudioClip            m_fixing_pawn       = null;

    public AudioClip            m_teleporter        = null;
    public AudioClip            m_button            = null;
    public AudioClip            m_levelButton       = null;

    public AudioClip            m_victory           = null;
    public AudioClip            m_defeat            = null;

    public AudioClip            m_featureUnlock     = null;
    public AudioClip            m_worldUnlock       = null;
    public AudioClip            m_tutorial          = null;
    public AudioClip            m_neutral_captured  = null;

    /// <summary>
    /// Pool of effect sources; getSource caps it at 20.
    /// </summary>
    private List<AudioSource>   m_sources           = new List<AudioSource>();
    
    /// <summary>
    /// Set by Awake, so the last Audio to wake wins; get returns null before that.
    /// </summary>
    static Audio                ms_instance         = null;
    void Awake()
    {
        ms_instance = this;
        // The two music sources trade roles on every track change, so no source is ever created
        // for music after this.
        m_currentTrack  = gameObject.AddComponent<AudioSource>();
        m_previousTrack = gameObject.AddComponent<AudioSource>();
    }

    private AudioSource         m_currentTrack      = null;
    private AudioSource         m_previousTrack     = null;
    private Alarm               m_fadeAlarm         = new Alarm();
    /// <summary>
    /// Volume of the outgoing track at the moment of the swap, so its fade-out starts from where it
    /// was rather than from full volume.
    /// </summary>
    private float               m_previousTrackFadeVolume = 0;


    private float               m_musicVolume       = 1;
    private float               m_sfxVolume         = 1;                               


    public static Audio         get()               { return ms_instance; }
    public static void          setMusicVolume(float volume)
    {
        // Stored even during a fade, so the incoming track fades toward the new value.
        ms_instance.m_musicVolume = volume;
        // While a fade runs, Update applies m_musicVolume to the current track itself.
        if (!ms_instance.m_fadeAlarm.isRunning() && !ms_instance.m_fadeAlarm.isFinished())
        {
            if (ms_instance.m_currentTrack != null)
                ms_instance.m_currentTrack.volume = ms_instance.m_musicVolume;
        }
    }
    public static void          setSfxVolume(float volume)
    {

        ms_instance.m_sfxVolume = volume;
        for (int i = 0; i < ms_instance.m_sources.Count; ++i)
        {
            var source = ms_instance.m_sources[i];
            // Looping sources are skipped. Effects already playing lose the volume scale passed to
            // play and are reset to the plain effect volume.
            if (!source.loop)
                source.volume = ms_instance.m_sfxVolume;
        }
    }

    void Update()
    {
        m_fadeAlarm.step();
        if (m_fadeAlarm.isRunning())
        {
            // With t = 0.25, an outgoing volume of 0.8 and music volume 1, the previous track
            // plays at 0.6 and the current one at 0.25.
            float t = m_fadeAlarm.getPercentage();
            m_previousTrack.volume = (1 - t) * m_previousTrackFadeVolume;
            m_currentTrack.volume = t * m_musicVolume;
        }
        else if (m_fadeAlarm.isFinished())
        {
            // Runs once, on the first frame after the fade ends.
            m_previousTrack.Stop();
            m_currentTrack.volume = m_musicVolume;
        }
    }
    
    /// <summary>
    /// Returns the first idle pooled source, otherwise a new one while the pool has fewer than 20;
    /// with all 20 busy it returns null and play drops the sound.
    /// </summary>
    public static AudioSource   getSource()
    {
        AudioSource source = null;
        for (int i = 0; i < ms_instance.m_sources.Count; ++i)
        {
            if (ms_instance.m_sources[i].isPlaying == false)
            {
                source = ms_instance.m_sources[i];
                break;
            }
        }

        if (source == null && ms_instance.m_sources.Count < 20)
        {
            source = ms_instance.gameObject.AddComponent<AudioSource>();
            // Keeps the added source silent until play assigns a clip and calls Play.
            source.playOnAwake = false;
            ms_instance.m_sources.Add(source);
        }

        return source;
    }


    public static void play(AudioClip clip, float volume = 1)
    {
        var source = getSource();
        if (source != null)
        {
            source.loop = false;
            source.volume = ms_instance.m_sfxVolume * volume;
            source.clip = clip;
            source.Play();
        }
    }

    public static void playMusic(AudioClip clip, float fadeDuration = 1.5f)
    {   
        // Asking for the clip already loaded does nothing, so repeated calls neither restart nor
        // re-fade the track.
        if (ms_instance.m_currentTrack.clip != clip)
        {
            // The source that was fading out becomes the new track; calling again mid-fade
            // replaces its clip and it drops straight to zero volume.
            var newSource = ms_instance.m_previousTrack;
            ms_instance.m_fadeAlarm.start(fadeDuration);
            ms_instance.m_previousTrack = ms_instance.m_currentTrack;
            // Read after the swap, so this is the old current track's volume, which may be a
            // partial value if a fade was still running.
            ms_instance.m_previousTrackFadeVolume = ms_instance.m_previousTrack.volume;
            ms_instance.m_currentTrack = newSource;
            ms_instance.m_currentTrack.clip = clip;
            ms_instance.m_currentTrack.volume = 0;
            ms_instance.m_currentTrack.loop = true;
            ms_instance.m_currentTrack.Play();
        }
    }

    public static RaceClips getClips(int race)
    {
        // race must be at least zero and below the integer value of Skill.neutral.
        RaceClips clips = ms_instance.m_raceClips[race];
        return clips;
    }

    public static RaceClips getClips(Skill race)
    {
        return getClips((int)race);
    }

    /// <summary>
    /// Returns null for any category other than pawn select or pawn move.
    /// </summary>
    public static AudioClip getRandomClip(int race, RaceClipCategory category)
    {
        AudioClip clip = null;
        RaceClips clips = getClips(race);

        switch (category)
        {
            case RaceClipCategory.Pawn_select:  
                // The integer Range excludes its upper bound, so a three-clip array yields an
                // index of 0, 1 or 2.
                clip = clips.pawn_select[UnityEngine.Random.Range(0, clips.pawn_select.Length)];
                break;

            case RaceClipCategory.Pawn_move:    
                clip = clips.pawn_move[UnityEngine.Random.Range(0, clips.pawn_move.Length)];
                break;
        }

        return clip;
    }

    public static AudioClip getRandomClip(Skill race, RaceClipCategory category)
    {
        return getRandomClip((int)race, category);
    }
}
