namespace FLPStartupApplication.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して、自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FLPStartupApplication.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このクラスを使用して、厳密に型指定されたこのリソース クラスを使用して
        ///   すべてのリソース検索のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string errorMessage_0407 {
            get {
                return ResourceManager.GetString("errorMessage_0407", resourceCulture);
            }
        }
        
        internal static string errorMessage_0409 {
            get {
                return ResourceManager.GetString("errorMessage_0409", resourceCulture);
            }
        }
        
        internal static string errorMessage_040c {
            get {
                return ResourceManager.GetString("errorMessage_040c", resourceCulture);
            }
        }
        
        internal static string errorMessage_0410 {
            get {
                return ResourceManager.GetString("errorMessage_0410", resourceCulture);
            }
        }
        
        internal static string errorMessage_0411 {
            get {
                return ResourceManager.GetString("errorMessage_0411", resourceCulture);
            }
        }
        
        internal static string errorMessage_0412 {
            get {
                return ResourceManager.GetString("errorMessage_0412", resourceCulture);
            }
        }
        
        internal static string errorMessage_0416 {
            get {
                return ResourceManager.GetString("errorMessage_0416", resourceCulture);
            }
        }
        
        internal static string errorMessage_0419 {
            get {
                return ResourceManager.GetString("errorMessage_0419", resourceCulture);
            }
        }
        
        internal static string errorMessage_0804 {
            get {
                return ResourceManager.GetString("errorMessage_0804", resourceCulture);
            }
        }
        
        internal static string errorMessage_0c0a {
            get {
                return ResourceManager.GetString("errorMessage_0c0a", resourceCulture);
            }
        }
        
        internal static string errorMessage_title {
            get {
                return ResourceManager.GetString("errorMessage_title", resourceCulture);
            }
        }
    }
}
