/*
 * Plays the ParticleSystem when the bound bool is true and stops it when false.
 */
using UnityEngine;

namespace BrataRen.Framework.DataBinding.UnityComponents
{

    public class ParticleActiveBinding : ComponentBinding<ParticleSystem, bool>
    {

        override protected void OnValueChanged(bool enable)
        {
            SetToggle(enable);
        }

        private void SetToggle(bool enable)
        {
            if (enable)
            {
                component.Play();
            }
            else
            {
                // With no arguments, Stop lets particles already emitted finish their lifetime.
                component.Stop();
            }
        }
    }
}
