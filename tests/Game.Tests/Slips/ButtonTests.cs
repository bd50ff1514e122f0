/*
 * Builds bare buttons on new objects after Host.Reset and checks how presses scale them and how
 * disabling greys them. The press tests let one frame pass after AddComponent, call OnPointerDown
 * with a null event and run 0.2 s. They then expect x scaled to 0.95 and z left at 1. The greying
 * tests give the button a UI/Grey material, set Interactable false and look at a child Image's
 * material.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Slips
{
    public class ButtonTests
    {
        // A press scales x and y down and leaves z at 1.
        [Fact]
        public void ButtonBehaviourPressKeepsZScale()
        {
            Host.Reset();
            GameObject go = new GameObject("Button", typeof(Image));
            ButtonBehaviour button = go.AddComponent<ButtonBehaviour>();
            button.PlayClickSound = false;
            Host.Step(1f / 30f);

            button.OnPointerDown(null);
            Host.Run(0.2f);

            // Compared to 3 decimal places, so the scale must be settled by 0.2 s.
            Assert.Equal(0.95f, go.transform.localScale.x, 3);
            Assert.Equal(1f, go.transform.localScale.z, 3);
        }

        // The same for ButtonFXScript with its default effect (ScaleDown) and press scale.
        [Fact]
        public void ButtonFXScriptPressKeepsZScale()
        {
            Host.Reset();
            GameObject go = new GameObject("Button", typeof(Image));
            ButtonFXScript button = go.AddComponent<ButtonFXScript>();
            Host.Step(1f / 30f);

            button.OnPointerDown(null);
            Host.Run(0.2f);

            Assert.Equal(0.95f, go.transform.localScale.x, 3);
            Assert.Equal(1f, go.transform.localScale.z, 3);
        }

        // With AllowGreying off, disabling the button greys none of its images.
        [Fact]
        public void NoGreyingWhenGreyingIsNotAllowed()
        {
            Host.Reset();
            GameObject go = new GameObject("Button", typeof(Image));
            Image icon = new GameObject("Icon", typeof(Image)).GetComponent<Image>();
            // The icon sits under the button itself, the place greying would reach if it were
            // allowed.
            icon.transform.SetParent(go.transform);
            ButtonBehaviour button = go.AddComponent<ButtonBehaviour>();
            Material grey = new Material(Shader.Find("UI/Grey"));
            button.DisabledMaterial = grey;
            button.AllowGreying = false;

            button.Interactable = false;

            Assert.NotSame(grey, icon.material);
        }

        // Greying walks TargetGO's tree.
        [Fact]
        public void GreyingActsOnTargetGOTree()
        {
            Host.Reset();
            GameObject go = new GameObject("Button", typeof(Image));
            GameObject target = new GameObject("Target", typeof(Image));
            Image icon = new GameObject("Icon", typeof(Image)).GetComponent<Image>();
            // The icon sits under Target, not under the button, so only greying through TargetGO
            // can reach it.
            icon.transform.SetParent(target.transform);
            ButtonBehaviour button = go.AddComponent<ButtonBehaviour>();
            Material grey = new Material(Shader.Find("UI/Grey"));
            button.DisabledMaterial = grey;
            button.TargetGO = target;

            button.Interactable = false;

            Assert.Same(grey, icon.material);
        }
    }
}
