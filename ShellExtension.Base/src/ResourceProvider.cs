/*
 * Loads the overlay icons embedded in this assembly and caches one Bitmap and one Icon per
 * ResourceName. Both methods build the resource name from the assembly name and the enum name, so
 * Brand becomes <assembly>.Resources.Brand.ico. On any failure they log the exception and return
 * null.
 */
using System.Collections.Concurrent;
using System.Drawing;
using ShellExtension.Logger;

namespace ShellExtension.Base
{
    public static class ResourceProvider
    {
        private static ConcurrentDictionary<string, Bitmap> _cacheBitmaps = new ConcurrentDictionary<string, Bitmap>();
        private static ConcurrentDictionary<string, Icon> _cacheIcons = new ConcurrentDictionary<string, Icon>();

        public static Bitmap GetBitmap(ResourceName pName)
        {
            var key = pName.ToString();
            try
            {
                // Concurrent first calls can each load the resource; TryAdd keeps the first copy,
                // and later callers get the cached one.
                if (_cacheBitmaps.ContainsKey(key) && _cacheBitmaps.TryGetValue(key, out var result))
                {
                    return result;
                }

                var assembly = typeof(ResourceProvider).Assembly;
                using var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources." + pName.ToString() + ".ico");
                using var loaded = new Bitmap(stream);
                // The copy no longer depends on the stream, which is disposed when the method
                // returns; a Bitmap built straight from a stream needs that stream to stay open.
                var iconResult = new Bitmap(loaded);
                _cacheBitmaps.TryAdd(pName.ToString(), iconResult);
                return iconResult;
            }
            catch (System.Exception ex)
            {
                BRABERIALog.log(ex);
                return null;
            }
        }


        public static Icon GetIcon(ResourceName pName)
        {
            var key = pName.ToString();
            try
            {
                if (_cacheIcons.ContainsKey(key) && _cacheIcons.TryGetValue(key, out var result))
                {
                    return result;
                }

                var assembly = typeof(ResourceProvider).Assembly;
                using var stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".Resources." + pName.ToString() + ".ico");
                var iconResult = new Icon(stream);
                _cacheIcons.TryAdd(key, iconResult);
                return iconResult;
            }
            catch (System.Exception ex)
            {
                BRABERIALog.log(ex);
                return null;
            }
        }
    }
}
