/*
 * Supplies the shared What's New content screen with a header built from the product name and a
 * resource format, a help topic, and a flag that shows system monitoring only when
 * ProductInfoHelper reports IsVlocityServer or IsVlocityEndpoint.
 */
using System.ComponentModel.Composition;
using Zalvodor.Contracts;
using Zalvodor.Framework;
using Zalvodor.Properties;
using Zalvodor.Utils;
using DkUserCtrl;

namespace Zalvodor.ViewModels
{
    [Export(typeof(IWhatsNewContent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class WhatsNewContentViewModel : DkScreen, IWhatsNewContent
    {
        public bool IsEmbedded { get; set; }

        public string PageHeaderText { get { return string.Format(Resources.WhatsNew_PageHeader, ProductInfoHelper.Product); } }

        public bool IsSystemMonitoringShown { get { return ProductInfoHelper.IsVlocityServer || ProductInfoHelper.IsVlocityEndpoint; } }

        public override string HelpTopic
        {
            get
            {
                return "Whats_New.htm";
            }
        }
    }
}
