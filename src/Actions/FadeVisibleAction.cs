/*
 * Fades a visual element in or out in two half-length steps through half opacity, showing it
 * before fading in and hiding it only after fading out.
 */
using System;
using Xamarin.Forms;

namespace PrinoTra.Actions
{
    public class FadeVisibleAction : TriggerAction<VisualElement>
    {
        public FadeVisibleAction()
        {
            Length = 500;
        }

        public bool Enable { get; set; }
        public int Length { get; set; }

        protected override async void Invoke(VisualElement view)
        {
            if (Enable)
            {
                view.IsVisible = true;
                view.Opacity = 0;
                // With the default Length of 500, each step takes 250 ms.
                await view.FadeTo(0.5, (uint)Length / 2);
                await view.FadeTo(1, (uint)Length / 2);
                return;
            }

            // Disable Animation
            view.Opacity = 1;
            await view.FadeTo(0.5, (uint)Length / 2);
            await view.FadeTo(0, (uint)Length / 2);
            // Runs after both fades complete, so the element stays visible while fading.
            view.IsVisible = false;
        }
    }
}
