/*
 * Gives derived settings proxies two helpers that pass a property's name and interface type to the
 * interceptor given at construction, which does the actual read or write.
 */
using System;

namespace QuareFen.Configuration.Core.Box
{
    /// <summary>
    /// Base of the hand-written settings proxies: property accessors forward to the interceptor.
    /// </summary>
    public abstract class InterfaceProxyBase
    {
        private readonly InterfaceInterceptor interceptor;

        protected InterfaceProxyBase(InterfaceInterceptor interceptor)
        {
            this.interceptor = interceptor;
        }

        /// <summary>
        /// The value comes back as object, so a derived getter must cast it to the property's type.
        /// </summary>
        protected object InvokePropertyGetter(string name, Type interfaceType)
        {
            return interceptor.GetValue(name, interfaceType);
        }

        protected void InvokePropertySetter(string name, object value, Type interfaceType)
        {
            interceptor.SetValue(name, value, interfaceType);
        }
    }
}
