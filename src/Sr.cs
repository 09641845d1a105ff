/*
 * Gives static access to the Config LocalisedResources strings and objects through one lazily
 * created Sr instance and its ResourceManager. Every getter reads Instance first, then looks up
 * the resource with a null culture.
 */
using System.Globalization;
using System.Resources;
using System.Threading;

namespace Evdador.Podium.Config
{
    /// <summary>
    /// Thread safe access to the localised resource strings.
    /// </summary>
    internal sealed class Sr
    {
        private static Sr m_instance;
        private static object m_lock;
        private ResourceManager m_resources;

        private static object Lock
        {
            get
            {
                if (m_lock == null)
                {
                    object newLock = new object();
                    // Racing threads may each build a candidate lock, but CompareExchange stores
                    // only the first, so all callers return the same object.
                    Interlocked.CompareExchange(ref m_lock, newLock, null);
                }
                return m_lock;
            }
        }

        private static Sr Instance
        {
            get
            {
                // Double-checked locking means only the first callers take the lock, and only one
                // Sr is ever built.
                if (m_instance == null)
                {
                    lock (Lock)
                    {
                        if (m_instance == null)
                        {
                            m_instance = new Sr();
                        }
                    }
                }
                return m_instance;
            }
        }

        private static CultureInfo Culture
        {
            get
            {
                // A null culture makes ResourceManager use the thread's current UI culture.
                return null;
            }
        }

        internal Sr()
        {
            m_resources = new ResourceManager("Evdador.Podium.Config.LocalisedResources", GetType().Assembly);
        }

        public static object GetObject(string name)
        {
            Sr sr = Instance;
            if (sr == null)
            {
                return null;
            }
            return sr.m_resources.GetObject(name, Culture);
        }

        public static string GetString(string name)
        {
            Sr sr = Instance;
            if (sr == null)
            {
                return null;
            }
            return sr.m_resources.GetString(name, Culture);
        }

        public static string GetString(string name, params object[] args)
        {
            Sr sr = Instance;
            if (sr == null)
            {
                return null;
            }

            string format = sr.m_resources.GetString(name, Culture);
            // With no arguments, the resource text is returned unformatted, so any braces in it
            // are not treated as format items.
            if (args == null || args.Length <= 0)
            {
                return format;
            }

            // Truncate overly long string arguments.
            for (int i = 0; i < args.Length; i++)
            {
                string text = args[i] as string;
                // A 2000-character argument becomes its first 1021 characters plus "...", 1024 in
                // total. The shortened string is written back into the args array itself.
                if (text != null && text.Length > 1024)
                {
                    args[i] = text.Substring(0, 1021) + "...";
                }
            }
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
    }
}
