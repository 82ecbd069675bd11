/*
 * XAML markup extension returning the project resource string for the given key, looked up at each
 * ProvideValue call; missing keys yield null.
 */
using System;
using System.Windows.Markup;

using JSD100.Properties;

namespace JSD100
{
    public class ResourceStringExtension : MarkupExtension
    {
        private readonly string _resourceKey;

        public ResourceStringExtension(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Resources.ResourceManager.GetString(_resourceKey);
        }
    }
}
