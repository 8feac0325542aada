/*
 * Supplies data converters for web shops. The one-argument GetDataConverter and
 * GetTPLDataConverter each return a new KO converter. The two-argument GetDataConverter caches one
 * converter per shop type, sale mode, sandbox flag and shop ID in a static dictionary guarded by a
 * lock. On a cache miss it calls GetConverterList, which reads the XML config, finds the provider
 * whose type matches the shop type, loads that class by reflection, and then calls Init before
 * storing it. Later calls with the same key get that same instance.
 */
using System.Collections.Generic;
using Kingdee.ECP.Resources;
using Kingdee.ECP.Model;
using Kingdee.ECP.DataConverterInterface;
using System.Xml;
using Kingdee.ECP.DataConverterInterface.TPL;
using Kingdee.ECP.KODataConverter;

namespace Kingdee.ECP.DataConverterFactory
{
    public class DataConverterManager
    {
        #region 属性或字段

        /// <summary>
        /// Cache shared by all callers, keyed on shop type, sale mode, sandbox flag and shop ID, so
        /// the same shop in sandbox and live mode gets two entries.
        /// </summary>
        private static Dictionary<ShopKey, IDataConverter> shopDct = new Dictionary<ShopKey, IDataConverter>();

        /// <summary>
        /// Single lock object guarding every read and write of shopDct.
        /// </summary>
        private static object obj = new object();
        #endregion

        #region 公开方法

        /// <summary>
        /// 获取转换实例
        /// </summary>
        /// <param name="ShopInfo"></param>
        /// <returns></returns>
        public static IDataConverter GetDataConverter(WebShopInfo ShopInfo)
        {
            // ShopInfo is not used, and a new instance is created on each call with no caching.
            return new KODataConverter.KODataConverter();
        }


        /// <summary>
        /// 获取指定的转换实例
        /// </summary>
        /// <param name="ShopInfo"></param>
        /// <param name="isSandBox">异步抓单/实时取单用到的标记沙盒</param>
        /// <returns></returns>
        public static IDataConverter GetDataConverter(WebShopInfo ShopInfo, bool isSandBox)
        {
            IDataConverter dataConverter_Current = null;
            ShopKey sptkey = default(ShopKey);
            sptkey.shopType = ShopInfo.WebShopType;
            sptkey.saleMode = ShopInfo.SaleMode;
            sptkey.IsSandBox = isSandBox;
            sptkey.WebShopID = ShopInfo.WebshopID;

            // Lookup, insert and read-back happen under one lock so two threads cannot both add
            // the same key, since Dictionary.Add throws on a duplicate.
            lock (obj)
            {
            if (!shopDct.ContainsKey(sptkey))
            {
                lock (obj)
                {
                    if (!shopDct.ContainsKey(sptkey))
                    {
                        // Only TaoBao and JingDong build a converter; any other type leaves null,
                        // which is stored and returned on this and later calls.
                        switch (ShopInfo.WebShopType)
                        {
                            case ShopType.TaoBao:
                                dataConverter_Current = (IDataConverter)GetConverterList(ShopType.TaoBao);
                                dataConverter_Current.Init(ShopInfo, isSandBox);
                                break;
                            case ShopType.JingDong:
                                dataConverter_Current = (IDataConverter)GetConverterList(ShopType.JingDong);
                                dataConverter_Current.Init(ShopInfo, isSandBox);
                                break;
                        }
                        shopDct.Add(sptkey, dataConverter_Current);
                    }
                }
            }

            dataConverter_Current = shopDct[sptkey];
            }

            return dataConverter_Current;
        }
        /// <summary>
        /// 获取指定模板转换工厂
        /// </summary>
        /// <param name="TPLInfo"></param>
        /// <returns></returns>
        public static ITPLDataConverter GetTPLDataConverter(WebTPLInfo TPLInfo)
        {
            // TPLInfo is not used, and each call returns a new template converter.
            return new KOTPLDataConverter();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Reloads the config file on every call and returns an instance for the first provider
        /// whose type matches, or null if none match.
        /// </summary>
        private static object GetConverterList(ShopType type)
        {
            var dataConfig = ECPConfig.DataConverterConfigPath;
            var xml = new XmlDocument();
            // With no resolver, loading does not fetch external resources referenced by the
            // document.
            xml.XmlResolver = null;
            xml.Load(dataConfig);
            var xn = xml.SelectSingleNode("//DataConverter");
            // The path starts with //, so it searches the whole document rather than only under
            // xn.
            var xnl = xn.SelectNodes("//DataConverter//DataConverterProvider");

            foreach (XmlNode xn1 in xnl)
            {
                var xe = (XmlElement)xn1;
                string sType = xe.GetAttribute("type");
                string sAssembly = xe.GetAttribute("assembly");
                string sClass = xe.GetAttribute("class");

                // The comparison ignores case against the enum name, so type="taobao" matches
                // ShopType.TaoBao.
                if ((string.Compare(sType, type.ToString(), true) == 0))
                {
                    var assembly = System.Reflection.Assembly.Load(sAssembly);
                    var dc = (IDataConverter)assembly.CreateInstance(sClass);
                    return dc;
                }

            }
            return null;
        }
        #endregion
    }

}
