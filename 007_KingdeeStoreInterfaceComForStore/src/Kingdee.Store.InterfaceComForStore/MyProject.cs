namespace Kingdee.Store.InterfaceComForStore.My {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    [GeneratedCode("MyTemplate", "11.0.0.0")]
    internal class MyApplication : Microsoft.VisualBasic.ApplicationServices.ApplicationBase {
        
        [DebuggerNonUserCode()]
        public MyApplication() {
        }
    }
    
    [StandardModule()]
    [GeneratedCode("MyTemplate", "11.0.0.0")]
    [HideModuleName()]
    sealed class MyProject {
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        [ComVisible(false)]
        internal sealed class ThreadSafeObjectProvider<T> where T : new() {
            
            private readonly Microsoft.VisualBasic.MyServices.Internal.ContextValue<T> m_Context;
            
            internal T GetInstance {
                [DebuggerHidden()]
                get {
                    T value = m_Context.Value;
                    if ((value == null)) {
                        value = new T();
                        m_Context.Value = value;
                    }
                    return value;
                }
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            public ThreadSafeObjectProvider() {
                m_Context = new Microsoft.VisualBasic.MyServices.Internal.ContextValue<T>();
            }
        }

        [MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal sealed class MyWebServices {
            
            [EditorBrowsable(EditorBrowsableState.Never)]
            [DebuggerHidden()]
            public override bool Equals(object o) {
                return base.Equals(RuntimeHelpers.GetObjectValue(o));
            }
            
            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override int GetHashCode() {
                return base.GetHashCode();
            }
            
            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            internal new Type GetType() {
                return typeof(MyWebServices);
            }
            
            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override string ToString() {
                return base.ToString();
            }
            
            [DebuggerHidden()]
            private static T Create__Instance__<T>(T instance) where T : new() {
                if ((instance == null)) {
                    return new T();
                }
                else {
                    return instance;
                }
            }
            
            [DebuggerHidden()]
            private void Dispose__Instance__<T>(ref T instance) {
                instance = default(T);
            }
            
            [DebuggerHidden()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public MyWebServices() {
            }
        }

        [HelpKeyword("My.Computer")]
        internal static MyComputer Computer {
            [DebuggerHidden()]
            get {
                return m_ComputerObjectProvider.GetInstance;
            }
        }
        
        [HelpKeyword("My.Application")]
        internal static MyApplication Application {
            [DebuggerHidden()]
            get {
                return m_AppObjectProvider.GetInstance;
            }
        }

        [HelpKeyword("My.User")]
        internal static Microsoft.VisualBasic.ApplicationServices.User User {
            [DebuggerHidden()]
            get {
                return m_UserObjectProvider.GetInstance;
            }
        }

        [HelpKeyword("My.WebServices")]
        internal static MyWebServices WebServices {
            [DebuggerHidden()]
            get {
                return m_MyWebServicesObjectProvider.GetInstance;
            }
        }
        
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
        
        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
        
        private static readonly ThreadSafeObjectProvider<Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<Microsoft.VisualBasic.ApplicationServices.User>();
        
        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();
    }
}

namespace Kingdee.Store.InterfaceComForStore.My {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;
    using System.Collections.Generic;
    using System.Collections;
    
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DebuggerNonUserCode()]
    sealed partial class InternalXmlHelper {
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private sealed class RemoveNamespaceAttributesClosure {

            private readonly string[] m_inScopePrefixes;

            private readonly XNamespace[] m_inScopeNs;

            private readonly List<XAttribute> m_attributes;

            [DebuggerNonUserCode()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            internal object ProcessObject(object obj) {
                XElement e = obj as XElement;
                if ((e != null)) {
                    return InternalXmlHelper.RemoveNamespaceAttributes(m_inScopePrefixes, m_inScopeNs, m_attributes, e);
                }
                else {
                    return obj;
                }
            }

            [DebuggerNonUserCode()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            internal RemoveNamespaceAttributesClosure(string[] inScopePrefixes, XNamespace[] inScopeNs, List<XAttribute> attributes) {
                this.m_inScopePrefixes = inScopePrefixes;
                this.m_inScopeNs = inScopeNs;
                this.m_attributes = attributes;
            }
            
            [DebuggerNonUserCode()]
            [EditorBrowsable(EditorBrowsableState.Never)]
            internal XElement ProcessXElement(XElement elem) {
                return RemoveNamespaceAttributes(m_inScopePrefixes, m_inScopeNs, m_attributes, elem);
            }
        }
        
        [DebuggerNonUserCode()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        private InternalXmlHelper() {
        }
        
        public static string get_Value(IEnumerable<XElement> source) {
            foreach (XElement e in source) {
                return e.Value;
            }
            return null;
        }
        
        public static void set_Value(IEnumerable<XElement> source, string value) {
            foreach (XElement e in source) {
                e.Value = value;
                break;
            }
        }
        
        public static string get_AttributeValue(IEnumerable<XElement> source, XName name) {
            foreach (XElement e in source) {
                return (string)e.Attribute(name);
            }
            return null;
        }
        
        public static void set_AttributeValue(IEnumerable<XElement> source, XName name, string value) {
            foreach (XElement e in source) {
    			e.SetAttributeValue(name, value);
    			break;
            }
        }
        
        public static string get_AttributeValue(XElement source, XName name) {
            return (string)source.Attribute(name);
        }
        
        public static void set_AttributeValue(XElement source, XName name, string value) {
    		source.SetAttributeValue(name, value);
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static XAttribute CreateAttribute(XName name, object value) {
            if (value == null) return null;

            return new XAttribute(name, RuntimeHelpers.GetObjectValue(value));
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static XAttribute CreateNamespaceAttribute(XName name, XNamespace ns) {
            XAttribute a = new XAttribute(name, ns.NamespaceName);
		    a.AddAnnotation(ns);
		    return a;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public static object RemoveNamespaceAttributes(string[] inScopePrefixes, XNamespace[] inScopeNs, List<XAttribute> attributes, object obj) {
            if (obj == null) return null;

            XElement elem = obj as XElement;
            if (elem != null) return RemoveNamespaceAttributes(inScopePrefixes, inScopeNs, attributes, elem);

            IEnumerable xel = obj as IEnumerable;
            if (xel != null) return RemoveNamespaceAttributes(inScopePrefixes, inScopeNs, attributes, xel);
            return obj;
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static XElement RemoveNamespaceAttributes(string[] inScopePrefixes, XNamespace[] inScopeNs, List<XAttribute> attributes, XElement e) {
            if (e != null) {
                XAttribute curAttr = e.FirstAttribute;
                while (curAttr != null) {
                    var curNext = curAttr.NextAttribute;
                    if (curAttr.IsNamespaceDeclaration) {
                        var ns1 = curAttr.Annotation<XNamespace>();
                        string prefix = curAttr.Name.LocalName;
                        if (ns1 != null) {
                            if ((inScopePrefixes != null && inScopeNs != null)) {
                                for (int j = 0; j <= inScopePrefixes.Length - 1; j++) {
                                    string p2 = inScopePrefixes[j];
                                    XNamespace ns2 = inScopeNs[j];
                                    if (prefix.Equals(p2)) {
                                        if (ns1 == ns2) curAttr.Remove();
                                        curAttr = null;
                                        break;
                                    }
                                }
                            }
    						
    						if (curAttr != null) {
                                if (attributes != null) {
                                    for (int i = 0; i <= attributes.Count - 1; i++) {
                                        var other = attributes[i];
                                        var otherName = other.Name.LocalName;
                                        var ns2 = other.Annotation<XNamespace>();
                                        if (ns2 != null) {
                                            if (prefix.Equals(otherName)) {
                                                if (ns1 == ns2) curAttr.Remove();
                                                curAttr = null;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (curAttr != null) {
                                    curAttr.Remove();
                                    attributes.Add(curAttr);
                                }
                            }
                        }
                    }
                    curAttr = curNext;
                }
            }
            return e;
        }
    }
}
