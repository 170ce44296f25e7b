using System.ComponentModel;

namespace StockListingRelatedCode
{
    /// <summary>
    /// ------------------------------------------
    /// “股票地区”、“上市地区”、“股票上市地”的意思是一样的。
    /// ------------------------------------------
    /// </summary>
    public enum StockListing
    {
        /// <summary>
        /// 未上市
        /// </summary>
        [Description("未上市")]
        NonIPO = 0,

        /// <summary>
        /// 上海：A 股
        /// </summary>
        Shanghai_A = 1,

        /// <summary>
        /// 上海：B 股
        /// </summary>
        Shanghai_B = 2,

        /// <summary>
        /// 深圳：A 股
        /// </summary>
        Shenzhen_A = 3,

        /// <summary>
        /// 深圳：B 股
        /// </summary>
        Shenzhen_B = 4,

        /// <summary>
        /// 深圳：中小企业板
        /// </summary>
        [Description("深圳：中小企业板")]
        Shenzhen_SMEs = 5,

        /// <summary>
        /// 深圳：创业板
        /// </summary>
        [Description("深圳：创业板")]
        Shenzhen_GEM = 6,

        /// <summary>
        /// 新三板
        /// </summary>
        New_SB = 7,

        /// <summary>
        /// 纳斯达克
        /// </summary>
        Nasdaq = 10,

        /// <summary>
        /// 纽约
        /// </summary>
        NewYork = 11,

        /// <summary>
        /// 香港：包含了恒生和港交所股票（只要是在香港交易的均统一归类在这）！
        /// </summary>
        Hongkong = 12,

        /// <summary>
        /// 东京
        /// </summary>
        Tokyo = 13,

        /// <summary>
        /// 伦敦
        /// </summary>
        London = 14,

        /// <summary>
        /// 新加坡
        /// </summary>
        Singapore = 15,

        /// <summary>
        /// 其他地区上市
        /// </summary>
        [Description("其他地区上市")]
        Other = 100,
    }

}
