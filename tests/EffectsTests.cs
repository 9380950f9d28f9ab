/*
 * Exercises the small effect and editor components directly on hand-built GameObjects. It advances
 * simulated time with Play and checks their state at set points. Where a component reads its
 * settings when it is enabled, the object is kept inactive while its fields are set through
 * Inspector, then activated.
 */
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The small effect components: Blink, PooledParticleVFX, ActivateGameObjectsAfterTime, MusicalCube and the editor's input boxes.</summary>
public class EffectsTests
{
    [Fact]
    public void BlinkClosesThenOpensTheEyesThenReturnsToRest()
    {
        using (Play play = new Play())
        {
            GameObject head = new GameObject("Head");
            SkinnedMeshRenderer eyes = new GameObject("Eyes", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            eyes.transform.SetParent(head.transform, false);
            Blink blink = head.AddComponent<Blink>();
            blink.blinkDuration = 0.3f;
            blink.blinkWaitMin = 0.5f;
            blink.blinkWaitMax = 0.5f;

            // Wait 0.5 s, close 0.3 s (40 up to 99), open 0.3 s (99 down to 5), then back to rest (0 up to 40).
            play.Seconds(0.75f);
            // The three checks fall in the closed, opening and rest phases described above. The
            // last check is well past the blink, so the weight is back at its rest value of 40.
            Assert.Equal(99f, eyes.GetBlendShapeWeight(0));
            play.Seconds(0.2f);
            Assert.InRange(eyes.GetBlendShapeWeight(0), 45f, 70f);
            play.Seconds(0.5f);
            Assert.Equal(40f, eyes.GetBlendShapeWeight(0));
        }
    }

    [Fact]
    public void PooledParticleVFXReturnsItselfToThePoolAfterItsTime()
    {
        using (Play play = new Play())
        {
            GameObject prefab = StandInEngine.Prefab("Sparks", go =>
            {
                // The pool lifetime is set to 1 s through the private field, and the child
                // ParticleSystem is what the component plays.
                Inspector.Set(go.AddComponent<PooledParticleVFX>(), "m_destroyAfter", 1f);
                new GameObject("Particles", typeof(ParticleSystem)).transform.SetParent(go.transform, false);
            });

            GameObject vfx = ObjectPool.Create(prefab);
            ParticleSystem particles = vfx.GetComponentInChildren<ParticleSystem>();
            play.Seconds(0.9f);
            Assert.True(vfx.activeSelf);
            Assert.True(particles.isPlaying);

            // Crossing the 1 s mark deactivates the object and stops its particles. Creating from
            // the same prefab then hands back that very instance and starts the particles again.
            play.Seconds(0.2f);
            Assert.False(vfx.activeSelf);
            Assert.False(particles.isPlaying);
            Assert.Same(vfx, ObjectPool.Create(prefab));
            Assert.True(particles.isPlaying);
        }
    }

    [Fact]
    public void ActivateGameObjectsAfterTimeHidesItsObjectsThenShowsThemAfterTheTime()
    {
        using (Play play = new Play())
        {
            GameObject banner = new GameObject("Banner");
            GameObject go = new GameObject("Reveal");
            // The object stays inactive while its fields are set, so the hiding done on enable
            // uses the banner list and delay below.
            go.SetActive(false);
            ActivateGameObjectsAfterTime reveal = go.AddComponent<ActivateGameObjectsAfterTime>();
            Inspector.Set(reveal, "m_gameObjects", new[] { banner });
            Inspector.Set(reveal, "m_activateAfterTime", 1f);

            // Enabling hides the banner at once. It reappears only after 1 s, which is checked at
            // 0.9 s and again at 1.1 s.
            go.SetActive(true);
            Assert.False(banner.activeSelf);
            play.Seconds(0.9f);
            Assert.False(banner.activeSelf);
            play.Seconds(0.2f);
            Assert.True(banner.activeSelf);
        }
    }

    [Fact]
    public void MusicalCubeRisesWithTheLoudnessOfThePlayingClip()
    {
        using (Play play = new Play())
        {
            // One second of silence, one of a loud signal, one of silence.
            AudioClip clip = AudioClip.Create("Beat", 3 * 44100, 1, 44100, false);
            float[] loud = new float[44100];
            for (int i = 0; i < loud.Length; i++)
            {
                loud[i] = 0.5f;
            }
            // The loud samples are written at an offset of 44100, so they fill only the second
            // second of the 3 s clip.
            clip.SetData(loud, 44100);
            AudioSource source = new GameObject("Speaker", typeof(AudioSource)).GetComponent<AudioSource>();
            source.clip = clip;
            source.Play();

            GameObject go = new GameObject("Cube");
            // The cube is kept inactive until its magnitude, sample count and audio source are
            // set.
            go.SetActive(false);
            MusicalCube cube = go.AddComponent<MusicalCube>();
            Inspector.Set(cube, "m_magnitude", 10f);
            Inspector.Set(cube, "m_numSamples", 1024);
            cube.NonTrackAudio = source;
            go.SetActive(true);

            // The checks at 0.5 s, 1.5 s and 2.5 s fall in the silent, loud and silent seconds.
            // The cube rises only in the loud one.
            play.Seconds(0.5f);
            Assert.Equal(0f, go.transform.localPosition.y);
            play.Seconds(1f);
            Assert.InRange(go.transform.localPosition.y, 1f, 5f);
            play.Seconds(1f);
            Assert.Equal(0f, go.transform.localPosition.y);
        }
    }

    [Fact]
    public void InputBoxesAcceptAParsedValueAndCancelOnBadText()
    {
        using (Play play = new Play())
        {
            TempoInputBox tempo = new GameObject("Tempo").AddComponent<TempoInputBox>();
            tempo.BPM = new GameObject("BPM").AddComponent<TMP_InputField>();
            tempo.BeatIdx = 3;
            string result = null;
            tempo.OnAccept = (beat, bpm) => result = beat + " at " + bpm;
            tempo.OnCancel = () => result = "cancelled";

            tempo.BPM.text = "120";
            tempo.OnAcceptPressed();
            Assert.Equal("3 at 120", result);
            // Text that does not parse as a number cancels instead of accepting.
            tempo.BPM.text = "fast";
            tempo.OnAcceptPressed();
            Assert.Equal("cancelled", result);

            TrackParamsInputBox track = new GameObject("TrackParams").AddComponent<TrackParamsInputBox>();
            track.CountdownSpeed = new GameObject("CountdownSpeed").AddComponent<TMP_InputField>();
            float accepted = 0f;
            bool cancelled = false;
            track.OnAccept = value => accepted = value;
            track.OnCancel = () => cancelled = true;

            // The initial value fills the field, so accepting without typing anything returns 2.5.
            // Empty text cancels.
            track.SetInitialValue(2.5f);
            track.OnAcceptPressed();
            Assert.Equal(2.5f, accepted);
            track.CountdownSpeed.text = "";
            track.OnAcceptPressed();
            Assert.True(cancelled);
        }
    }
}
