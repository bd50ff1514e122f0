using UnityEngine;
using Xunit;

namespace Game.Tests.Slips
{
    public class SoundManagerTests
    {
        // M18: StopSound stops and releases the channel playing that sound; the stopped sound's end then leaves the
        // next sound on that channel alone. The sound and pool singletons outlive a scene, so they start and end empty.
        [Fact]
        public void StopSoundReleasesItsChannel()
        {
            const string click = "Sound/SoundFX/button_click";
            GameManagerTests.StartProgram("slips-sound");
            SoundManager.instance.ResetForReboot();
            try
            {
                SoundManager.instance.PlaySound(click);
                AudioSource channel = GameObject.Find("SoundChannel(pooled)").GetComponent<AudioSource>();
                Host.Run(0.2f);

                SoundManager.instance.StopSound(click);

                Assert.Null(channel.clip);
                Assert.False(channel.gameObject.activeSelf);
                SoundManager.instance.PlaySound(click);
                Host.Run(0.25f);
                Assert.NotNull(channel.clip);
            }
            finally
            {
                PoolManager.Instance.DestroyAll();
                SoundManager.instance.ResetForReboot();
            }
        }

        // With sound effects off, a sound played once and again after its delay plays nothing and throws nothing.
        [Fact]
        public void PlaySoundOnceWithEffectsOffPlaysNothing()
        {
            const string click = "Sound/SoundFX/button_click";
            GameManagerTests.StartProgram("slips-sound");
            SoundManager.instance.ResetForReboot();
            UserSettings.Instance.CurrentSettings.SfxActive = false;
            try
            {
                SoundManager.instance.PlaySoundOnce(click);
                Host.Run(0.2f);

                SoundManager.instance.PlaySoundOnce(click);

                Assert.Null(GameObject.Find("SoundChannel(pooled)"));
            }
            finally
            {
                UserSettings.Instance.CurrentSettings.SfxActive = true;
                SoundManager.instance.ResetForReboot();
            }
        }
    }
}
