/*
 * Implements ITPLDataConverter as a factory that returns a fresh KO converter for goods, orders,
 * stock or vendors on each call. WebTPLInfo is only stored here and is not passed on to any of
 * them.
 */
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.Model;

namespace Kingdee.ECP.KODataConverter
{
    public class KOTPLDataConverter : ITPLDataConverter
    {
        public WebTPLInfo WebTPLInfo
        {
            get;
            set;
        }

        public ITPLGoodsConverter GetTPLGoodsConverter()
        {
            return new KOTPLGoodsConverter();
        }

        public ITPLOrdersConverter GetTPLOrdersConverter()
        {
            return new KOTPLOrdersConverter();
        }

        public ITPLStockConverter GetTPLStockConverter()
        {
            return new KOTPLStockConverter();
        }

        public ITPLVendorConverter GetTPLVendorConverter()
        {
            return new KOTPLVendorConverter();
        }
    }
}
