/*
 * Builds a read-only display row from a title and two boolean arrays, turning each of eight
 * positions into a Visibility and a Brush for WPF binding. The constructor first looks up two
 * brushes from application resources, then InitValues and InitColors fill the properties. Array
 * positions are read in reverse, so index 7 feeds Value1 and Color1 and index 0 feeds Value8 and
 * Color8. A position is Visible only when both arrays are true there, while its brush depends on
 * the validation array alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Galrivan.RWCybleTool.Desktop.ViewModel.Product
{
    public class History
    {
        private Brush validation;
        private Brush unvalidation;


        #region Constructor

        public History(String title, Boolean[] flags, Boolean[] validationFlags)
        {
            // Application.Current must exist here; a resource that is not a Brush falls back to
            // White, and in the next line to LightGray.
            this.validation = System.Windows.Application.Current.FindResource("ValidationFlag") as Brush ?? Brushes.White;
            this.unvalidation = System.Windows.Application.Current.FindResource("UnvalidationFlag") as Brush ?? Brushes.LightGray;

            this.Title = title;

            // With a null or short flags array, construction stops after Title is set, leaving
            // every Value at its default Visibility.Visible and every Color null.
            if (flags == null ||
                flags.Length < 8)
            {
                return;
            }

            InitValues(flags, validationFlags);
            InitColors(flags, validationFlags);
        }

        /// <summary>
        /// validationFlags has no length check of its own, so it needs at least eight entries.
        /// </summary>
        private void InitValues(Boolean[] flags, Boolean[] validationFlags)
        {
            // Example: flags[7] and validationFlags[7] both true gives Value1 Visible; flags[0]
            // true with validationFlags[0] false gives Value8 Hidden.
            this.Value1 = (validationFlags[7] && flags[7]) ? Visibility.Visible : Visibility.Hidden;
            this.Value2 = (validationFlags[6] && flags[6]) ? Visibility.Visible : Visibility.Hidden;
            this.Value3 = (validationFlags[5] && flags[5]) ? Visibility.Visible : Visibility.Hidden;
            this.Value4 = (validationFlags[4] && flags[4]) ? Visibility.Visible : Visibility.Hidden;
            this.Value5 = (validationFlags[3] && flags[3]) ? Visibility.Visible : Visibility.Hidden;
            this.Value6 = (validationFlags[2] && flags[2]) ? Visibility.Visible : Visibility.Hidden;
            this.Value7 = (validationFlags[1] && flags[1]) ? Visibility.Visible : Visibility.Hidden;
            this.Value8 = (validationFlags[0] && flags[0]) ? Visibility.Visible : Visibility.Hidden;
        }

        private void InitColors(Boolean[] flags, Boolean[] validationFlags)
        {
            // Only validationFlags is read here, so in the example Color8 is the unvalidation
            // brush even though flags[0] is true.
            this.Color1 = (validationFlags[7]) ? this.validation : this.unvalidation;
            this.Color2 = (validationFlags[6]) ? this.validation : this.unvalidation;
            this.Color3 = (validationFlags[5]) ? this.validation : this.unvalidation;
            this.Color4 = (validationFlags[4]) ? this.validation : this.unvalidation;
            this.Color5 = (validationFlags[3]) ? this.validation : this.unvalidation;
            this.Color6 = (validationFlags[2]) ? this.validation : this.unvalidation;
            this.Color7 = (validationFlags[1]) ? this.validation : this.unvalidation;
            this.Color8 = (validationFlags[0]) ? this.validation : this.unvalidation;
        }

        #endregion



        #region Properties

        /// <summary>
        /// Setters are private and raise no change notification, so the values are fixed once
        /// construction ends.
        /// </summary>
        public String Title { get; private set; }
        public Visibility Value8 { get; private set; }
        public Visibility Value7 { get; private set; }
        public Visibility Value6 { get; private set; }
        public Visibility Value5 { get; private set; }
        public Visibility Value4 { get; private set; }
        public Visibility Value3 { get; private set; }
        public Visibility Value2 { get; private set; }
        public Visibility Value1 { get; private set; }
        public Brush Color8 { get; private set; }
        public Brush Color7 { get; private set; }
        public Brush Color6 { get; private set; }
        public Brush Color5 { get; private set; }
        public Brush Color4 { get; private set; }
        public Brush Color3 { get; private set; }
        public Brush Color2 { get; private set; }
        public Brush Color1 { get; private set; }

        #endregion
    }
}
