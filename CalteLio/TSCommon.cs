using System;
using System.Configuration;

namespace TSCommon
{
    /// <summary>The product's pages; names for one link share its value.</summary>
    public enum ProductLinkType
    {
        HomePage = 0,
        PRODUCT_LINK_HOME = 0,
        PRODUCT_LINK_HELP = 1,
        PRODUCT_LINK_BUY = 2,
        ProductBuy = 2,
        ProductActive = 3
    }

    /// <summary>The addresses shipped in the program's settings (appSettings of CalteLio.exe.config).</summary>
    public class RC
    {
        private static RC instance = new RC();

        public static RC Instance()
        {
            return instance;
        }

        public string GetAddress(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        public string GetLink(ProductLinkType link)
        {
            switch (link)
            {
                case ProductLinkType.PRODUCT_LINK_HELP: return GetAddress("HelpPage");
                case ProductLinkType.PRODUCT_LINK_BUY: return GetAddress("BuyPage");
                case ProductLinkType.ProductActive: return GetAddress("ActivePage");
                default: return GetAddress("HomePage");
            }
        }

        /// <summary>The home page as the about box shows it, without the scheme.</summary>
        public string GetHomeAddressForAboutShow()
        {
            Uri home = new Uri(GetAddress("HomePage"));
            return home.Host + home.AbsolutePath.TrimEnd('/');
        }
    }
}
