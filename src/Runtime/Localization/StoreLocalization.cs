using System;

namespace TelraTia.UnityIAP.Localization
{
    /// <summary>
    /// Tells listeners when the store's locale changes, so that prices are shown for the new country.
    /// Google Play, the store of this build, does not report its account's country, so here it never changes.
    /// </summary>
    public static class StoreLocalization
    {
        private static Action<StoreLocale> m_LocaleChanged;

        public static event Action<StoreLocale> LocaleChanged
        {
            add { m_LocaleChanged += value; }
            remove { m_LocaleChanged -= value; }
        }
    }
}
