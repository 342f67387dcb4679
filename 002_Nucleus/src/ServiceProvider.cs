/*
 * Stores service objects keyed by their Type, so at most one object is held per type. Registration
 * ignores a type that is already present, so the first object added for it stays. Lookups return
 * null or default(T) when a type is missing, and Clear removes everything except the graphics
 * device service entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Nucleus {
    public class ServiceProvider : IServiceProvider {
        protected Dictionary<Type, object> services { get { return _services; } set { _services = value; } }
        Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// INITIALIZES A NEW SERVICE PROVIDER.
        /// </summary>
        public ServiceProvider(IGraphicsDeviceService service) {
            // The graphics device service is registered first, so later AddService calls for that
            // type are ignored.
            AddService(typeof(IGraphicsDeviceService), service);
        }

        /// <summary>
        /// ADDS A SERVICE TO THIS SERVICE PROVIDER.
        /// </summary>
        public void AddService(Type service, object provider) {  
            if(services.ContainsKey(service))
                return;

            services.Add(service, provider);
        }

        /// <summary>
        /// CLEARS THIS SERVICE PROVIDER. GraphicsDeviceService REMAINS.
        /// </summary>
        public void Clear() {
            // Keys are copied first, because removing entries while reading the dictionary by
            // position would shift what remains.
            List<Type> types = new List<Type>();
            for(int i = 0; i < services.Count; i++) {
                var pair = services.ElementAt(i);
                types.Add(pair.Key);
            }

            for(int i = 0; i < types.Count; i++) {
                Type t = types[i];
                if(t != typeof(IGraphicsDeviceService) && t != typeof(NucleusGraphicsDeviceService))
                    this.services.Remove(t);
            }
        }

        public bool IsService(object Object, out Type serviceType) {
            // Reverse lookup: returns the first type whose stored object is the same reference as
            // Object.
            if(services.ContainsValue(Object)) {
                for(int i = 0; i < services.Count; i++) {
                    var pair = services.ElementAt(i);
                    if(pair.Value == Object) {
                        serviceType = pair.Key;
                        return true;
                    }
                }
            }
            serviceType = null;
            return false;
        }

        public object GetService(Type service) {
            // Linear scan over the keys comparing Type identity; returns null when the type is
            // absent.
            for(int i = 0; i < services.Keys.Count; i++) {
                Type t = services.Keys.ElementAt(i);
                if(t == service)
                    return services[t];
            }

            return null;
        }

        /// <summary>
        /// GETS A SERVICE.
        /// </summary>
        public T GetService<T>() {
            // The cast throws if the object stored under typeof(T) is not a T.
            object obj = GetService(typeof(T));
            if(obj != null)
                return (T)obj;
            else
                return default(T);
        }

        /// <summary>
        /// REMOVES A SERVICE
        /// </summary>
        public void RemoveService(Type service) {
            if(services.ContainsKey(service)) {
                services.Remove(service);
            }     
        }

        /// <summary>
        /// DOES THIS SERVICE PROVIDER CONTAIN A SERVICE?
        /// </summary>
        public bool ContainsService(Type service) {
            return services.ContainsKey(service);
        }
    }
}
