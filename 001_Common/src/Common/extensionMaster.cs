namespace Common
{
    namespace DataAccess
    {
        /// <summary>
        /// 拡張格納構造体
        /// </summary>
        public struct extensionMaster
        {
            /// <summary>
            /// Value type; a default instance has id 0 and null text fields.
            /// </summary>
            public int id;  		        // 拡張ID
            public string name;  		    // 名称
            public string description;      // 解説
            public string graphics;         // 画像ファイル
        }
    }
}
