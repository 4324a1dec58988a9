using System.Diagnostics;
using TSCommon;

namespace CalteLio.Manager
{
    public static class CBSHelper
    {
        /// <summary>Opens the product's page for the link in the browser.</summary>
        public static void JumpLink(ProductLinkType link)
        {
            Process.Start(RC.Instance().GetLink(link));
        }
    }
}
