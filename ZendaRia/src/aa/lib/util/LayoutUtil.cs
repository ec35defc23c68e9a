/*
 * Factory helpers that create black Xamarin.Forms labels for a heading, a field caption and a
 * field value; they differ only in font size, weight and initial text.
 */
using System;
using Xamarin.Forms;

namespace ZendaRia.aa.lib.util
{
    class LayoutUtil
    {
        /// <summary>
        /// Medium-sized bold label with no text; the caller sets Text afterwards.
        /// </summary>
        public static Label createHeading()
        {
            return new Label()
            {
                TextColor = Color.FromHex("#000"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };
        }

        /// <summary>
        /// Small bold caption label with its text already set from the argument.
        /// </summary>
        public static Label createLabel(String text)
        {
            return new Label()
            {
                TextColor = Color.FromHex("#000"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Text = text
            };
        }

        /// <summary>
        /// Small, non-bold and empty; the plain weight sets values apart from the bold captions.
        /// </summary>
        public static Label createValue()
        {
            return new Label()
            {
                TextColor = Color.FromHex("#000"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
        }

    }
}
