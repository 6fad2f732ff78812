/*
 * Holds two-letter region keys and a marker for a failed locale read. The marker is longer than
 * two letters, so it never equals a region key.
 */
namespace Elp.Defines
{
    public static class LocaleDefine
    {
        /// <summary> 区域キー名称 中華人民共和国 </summary>
        public static readonly string REGION_CN_STR = @"CN";
        /// <summary> 区域キー名称 イラン </summary>
        public static readonly string REGION_IR_STR = @"IR";
        /// <summary> 区域キー名称 シリアアラブ共和国 </summary>
        public static readonly string REGION_SY_STR = @"SY";
        /// <summary> 区域キー名称 朝鮮民主主義人民共和国 </summary>
        public static readonly string REGION_KP_STR = @"KP";
        
        /// <summary> ロケール取得失敗時の値 </summary>
        public static readonly string GET_LOCALE_FAILED = @"GET_LOCALE_FAILED";
    }

}
