/*
 * Routes browser API calls to methods by name, and creates the page API object that browser
 * windows receive.
 */
using System;
using System.Linq;
using System.Reflection;
using CefNet.Avalonia.PrivotecCef;

namespace DrabeTia.Page.BrowserAPI.PageAPI
{
    public class Common : IExecutable
    {
        public object Execute(string apiName, object instance, object[] objParams, int count)
        {
            // Searches the runtime type, so subclass methods count; only the first
            // BrowserApiAttribute on each method is checked, and the matched method must accept
            // (instance, objParams, count).
            var method = (from m in this.GetType().GetMethods()
                          let attrs = (BrowserApiAttribute[])m.GetCustomAttributes(typeof(BrowserApiAttribute), false)
                          where (attrs?.Length > 0 && attrs[0].MethodName == apiName)
                          select m).FirstOrDefault();
            return method.Invoke(this, new object[] { instance, objParams, count });
        }
    }

    public static class PageApiObject
    {
        public static object GetObject()
        {
            var assembly = Assembly.GetExecutingAssembly();
            object page_api_object = Activator.CreateInstance(assembly.FullName, "DrabeTia.Page.BrowserAPI.PageAPI.CommonPageApi").Unwrap();
            return page_api_object;
        }
    }
}
