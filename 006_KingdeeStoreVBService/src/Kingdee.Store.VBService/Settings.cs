/*
 * Provides one shared application settings object. MySettings.Default holds a synchronized
 * instance created once, when the class is initialized, and MySettingsProperty.Settings returns
 * that same instance as My.Settings.
 */
namespace Kingdee.Store.VBService.My
{
    // 这个类允许设置类上的特定事件:
    //  SettingChanging 事件在更改设置的值之前引发。
    //  PropertyChanged 事件在更改设置的值之后引发。
    //  SettingsLoaded 事件在加载设置值之后引发。
    //  SettingsSaving 事件在保存设置值之前引发。
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute(), global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0"), global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal sealed class MySettings : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// SettingsBase.Synchronized marks the new instance as synchronized and returns it, which
        /// is why the cast back to MySettings keeps typed access.
        /// </summary>
        private static MySettings defaultInstance = ((MySettings)(global::System.Configuration.SettingsBase.Synchronized(new MySettings())));

        /// <summary>
        ///   提供应用程序设置的实例。
        /// </summary>
        public static MySettings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}

namespace Kingdee.Store.VBService.My
{

    [global::Microsoft.VisualBasic.CompilerServices.StandardModule, global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    internal sealed class MySettingsProperty
    {

        /// <summary>
        ///   提供对此应用程序 My.Settings 属性的访问权限。
        /// </summary>
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Settings")]
        internal static Kingdee.Store.VBService.My.MySettings Settings
        {
            get
            {
                // Both access routes share the one Default instance, so a value changed through
                // either one is seen through the other.
                return global::Kingdee.Store.VBService.My.MySettings.Default;
            }
        }
    }
}
