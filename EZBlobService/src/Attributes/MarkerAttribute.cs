/*
 * Defines an attribute that can be placed, more than once, on many kinds of code element, and that
 * carries three flags: active, visible and required. Each flag is read and written through a
 * Get/Set method pair rather than a property. The constructor calls Initializer.Initialize and
 * then sets all three flags.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Bootstrap;

namespace Attributes
{
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    internal sealed class MarkerAttribute : Attribute
    {
        [SpecialName]
        public bool GetIsActive()
        {
            return this.isActive;
        }

        [SpecialName]
        public void SetIsActive(bool value)
        {
            this.isActive = value;
        }

        [SpecialName]
        public bool GetIsVisible()
        {
            return this.isVisible;
        }

        [SpecialName]
        public void SetIsVisible(bool value)
        {
            this.isVisible = value;
        }

        [SpecialName]
        public bool GetIsRequired()
        {
            return this.isRequired;
        }

        [SpecialName]
        public void SetIsRequired(bool value)
        {
            this.isRequired = value;
        }

        /// <summary>
        /// Every new instance starts with all three flags true, so only a later setter call can
        /// clear one.
        /// </summary>
        public MarkerAttribute()
        {
            Initializer.Initialize();
            this.isActive = true;
            this.isVisible = true;
            this.isRequired = true;
        }

        private bool isActive;

        private bool isVisible;

        private bool isRequired;
    }
}
