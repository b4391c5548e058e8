namespace HotspotAndroid
{
    // Template for the execution
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorTemplatePreprocessor", "2.6.0.0")]
    public class AddPaymentInfo : AddPaymentInfoBase
    {
        public PaymentModel Model { get; set; }

        public override void Execute()
        {
            WriteLiteral("<html >\n\t<head>\n\t<meta");

            WriteLiteral(" name=\"viewport\"");

            WriteLiteral(" content=\"width=device-width, initial-scale=1.0\"");

            WriteLiteral(" />\n\t<style");

            WriteLiteral(" type=\"text/css\"");

            WriteLiteral(">\n\t\toverflow: auto;\n\t\toverflow-y: hidden;\n\t</style>\n\t</head>\n\t<body>\n\t\t<form");

            WriteLiteral(" id=\"checkout\"");

            WriteLiteral(" style=\"height:100%; visibility: hidden;\"");

            WriteLiteral(">\n\t\t\t<div");

            WriteLiteral(" id=\"payment-form\"");

            WriteLiteral(" style=\"height:100%;\"");

            WriteLiteral("></div>\n\t\t\t<input");

            WriteLiteral(" id=\"submit-button\"");

            WriteLiteral(" type=\'submit\'");

            WriteLiteral(" value=\'Pay\'");

            WriteLiteral(" style=\"display: none;\"");

            WriteLiteral("/>\n\t\t</form>\n\n\t\t<script");

            WriteLiteral(" src=\"https://js.braintreegateway.com/v2/braintree.js\"");

            WriteLiteral("></script>\n\t\t<script>\n\n\t\tvar clientToken = \"");

            Write(Model.Token);

            WriteLiteral("\";\n\n\t\tbraintree.setup(clientToken, \"dropin\", {\n\t\t  container: \"payment-form\",\n\t\t" +
"  // enableCORS: true,\n\t\t  onPaymentMethodReceived: function (obj) {\n\t\t    conso" +
"le.log(JSON.stringify(obj));\n\t\t  \tHotspotHandler.PaymentInfoReceived(obj.nonce);\n" +
"\t\t  },\n\t\t  onError: function(obj) {\n\t\t  \tHotspotHandler.PaymentErrorOccured(o" +
"bj.message);\n\t\t  },\n\t\t  onReady: function() {\n\t\t    HotspotHandler.DocumentRead" +
"y();\n\t\t  }\n\t\t});\n\t\t</script>\n\t</body>\n</html>\t\n\n");

        }
    }
}
