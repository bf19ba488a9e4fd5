/*
 * Runs named page API calls and creates page API objects. Common.Execute scans its own public
 * methods for the first one whose BrowserApiAttribute MethodName equals apiName. It invokes that
 * method with instance, objParams and count as three separate arguments. PageApiObject.GetObject
 * builds an object from a type name in the executing assembly.
 */
using DrabeTia.Page.BrowserAPI;
using System;
using System.Reflection;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace DrabeTia.Page.BrowserAPI.PageAPI
{
    public class Common : CefNet.Avalonia.PrivotecCef.IExecutable
    {
        /// <summary>
        /// A matched method must take exactly three parameters in this order, because Invoke passes
        /// them as a three-element array.
        /// </summary>
        public object Execute(string apiName, object instance, object[] objParams, int count)
        {
            var methodInfo = this.GetType().GetMethods()
                .FirstOrDefault(m =>
                {
                    // The false argument limits the attribute lookup to the method's own
                    // attributes. Only the first attribute found is compared with apiName.
                    var attribute = m.GetCustomAttributes(typeof(CefNet.Avalonia.PrivotecCef.BrowserApiAttribute), false);
                    return attribute?.Length > 0 && (attribute[0] as CefNet.Avalonia.PrivotecCef.BrowserApiAttribute).MethodName == apiName;
                });
            return methodInfo.Invoke(this, new object[] { instance, objParams, count });
        }
    }

    public static class PageApiObject
    {
        public static object GetObject()
        {
            // CreateInstance takes an assembly name and a type name and returns a handle, which
            // Unwrap turns into the object itself.
            return System.Activator.CreateInstance(System.Reflection.Assembly.GetExecutingAssembly().FullName,
             "DrabeTia.Page.BrowserAPI.PageAPI.CommonPageApi").Unwrap();
        }
    }
}
