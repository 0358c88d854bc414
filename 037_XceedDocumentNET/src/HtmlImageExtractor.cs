/*
 * Resolves image relationship IDs to package parts, reads their bytes and turns them into HTML
 * image sources. Depending on the options' image mode, a source is either a base64 data URI or a
 * numbered file name under a configured alias. Results are cached per instance, keyed by source
 * part URI plus relationship ID, so repeated references reuse one entry and, for external files,
 * one file number. GetImageSource is the main entry. GetExternalImages lists only what the cache
 * already holds, so call it after all sources have been requested.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Internal helper for extracting image data from OOXML documents for HTML conversion.
    /// </summary>
    internal sealed class HtmlImageExtractor
    {
        //==========================================

        private readonly Document _document;
        private readonly HtmlRelationshipService _relService;
        private readonly HtmlConversionOptions _options;
        /// <summary>
        /// Keys are "&lt;source part URI&gt;|&lt;rId&gt;", or the bare rId when no source part was
        /// given.
        /// </summary>
        private readonly Dictionary<string, ExtractedImage> _imageCache;
        /// <summary>
        /// Advanced only for newly extracted images in ExternalFiles mode, so names run image0001,
        /// image0002 and so on.
        /// </summary>
        private int _imageCounter;

        //==========================================

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlImageExtractor"/> class.
        /// </summary>
        internal HtmlImageExtractor(Document document, HtmlRelationshipService relService, HtmlConversionOptions options)
        {
            _document = document;
            _relService = relService;
            // A null options argument falls back to defaults, so later methods never check
            // _options for null.
            _options = options ?? new HtmlConversionOptions();
            _imageCache = new Dictionary<string, ExtractedImage>();
            _imageCounter = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HtmlImageExtractor"/> class with default options.
        /// </summary>
        internal HtmlImageExtractor(Document document, HtmlRelationshipService relService)
            : this(document, relService, null)
        {
        }

        //==========================================

        internal string GetImageSource(string relationshipId, PackagePart sourcePart = null)
        {
            if (string.IsNullOrEmpty(relationshipId))
                return null;

            // In Omit mode no part is read and nothing is cached, so GetExternalImages also has
            // nothing to return.
            if (_options.ImageMode == ImageEmbeddingMode.Omit)
                return null;

            // Cache key includes source part to avoid collisions when the same rId
            // is used in different contexts (e.g. header vs footer, main doc vs header).
            string cacheKey = (sourcePart != null ? sourcePart.Uri.OriginalString + "|" : "") + relationshipId;
            if (_imageCache.ContainsKey(cacheKey))
                return _imageCache[cacheKey].Source;

            var image = ExtractImageData(relationshipId, sourcePart);
            // Null means the relationship did not resolve to a part. Failures are not cached, so
            // each later call resolves again.
            if (image == null)
                return null;

            // ExtractImageData has already stored this object under the same key, so this rewrite
            // changes nothing.
            _imageCache[cacheKey] = image;
            return image.Source;
        }

        //==========================================

        internal List<HtmlExternalResource> GetExternalImages()
        {
            var resources = new List<HtmlExternalResource>();

            // Any other mode returns an empty list rather than null.
            if (_options.ImageMode != ImageEmbeddingMode.ExternalFiles)
                return resources;

            foreach (var kvp in _imageCache)
            {
                if (kvp.Value.Data != null)
                {
                    resources.Add(new HtmlExternalResource
                    {
                        RelativePath = kvp.Value.RelativePath,
                        Data = kvp.Value.Data,
                        ContentType = kvp.Value.ContentType
                    });
                }
            }

            return resources;
        }

        //==========================================

        internal IEnumerable<string> GetAllImageRelationshipIds()
        {
            // These are the composite cache keys, not plain relationship IDs whenever a source
            // part was used. The dictionary's live key collection is returned, so it reflects
            // later additions.
            return _imageCache.Keys;
        }

        //==========================================

        internal byte[] ExtractImageData(string relationshipId)
        {
            // Goes through the cached path with no source part, so in ExternalFiles mode a first
            // call here also uses up a file number.
            var image = ExtractImageData(relationshipId, null);
            return image?.Data;
        }

        //==========================================

        internal string GetImageDataUri(string relationshipId, PackagePart sourcePart = null)
        {
            if (string.IsNullOrEmpty(relationshipId))
                return null;

            // Unlike GetImageSource, this ignores ImageMode and the cache and rereads the part on
            // every call.
            var part = _relService.ResolveRelationshipPart(relationshipId, sourcePart);
            if (part == null)
                return null;

            byte[] data;
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                data = ms.ToArray();
            }

            // An empty part yields null rather than a data URI with an empty payload.
            if (data == null || data.Length == 0)
                return null;

            var base64 = Convert.ToBase64String(data);
            return string.Format(CultureInfo.InvariantCulture, "data:{0};base64,{1}",
                part.ContentType, base64);
        }

        //==========================================

        internal string GetImageMimeType(string relationshipId)
        {
            // Looks up the bare relationship ID, so it only finds entries created without a source
            // part. An unresolvable ID falls back to "image/png".
            if (_imageCache.ContainsKey(relationshipId))
                return _imageCache[relationshipId].ContentType;

            var image = ExtractImageData(relationshipId, null);
            if (image == null)
                return "image/png";

            return image.ContentType;
        }

        //==========================================

        internal string GetImageFileName(string relationshipId)
        {
            // Same bare-ID lookup as GetImageMimeType.
            if (_imageCache.ContainsKey(relationshipId))
            {
                var relPath = _imageCache[relationshipId].RelativePath;
                if (!string.IsNullOrEmpty(relPath))
                    return Path.GetFileName(relPath);
            }

            var image = ExtractImageData(relationshipId, null);
            if (image != null && !string.IsNullOrEmpty(image.RelativePath))
                return Path.GetFileName(image.RelativePath);

            // Also reached for resolved images in Base64DataUri mode, where RelativePath is never
            // set.
            return "image.png";
        }

        //==========================================

        private ExtractedImage ExtractImageData(string relationshipId, PackagePart sourcePart)
        {
            var part = _relService.ResolveRelationshipPart(relationshipId, sourcePart);
            if (part == null)
                return null;

            // Cache key includes source part to avoid collisions when the same rId is used in different contexts
            string cacheKey = (sourcePart != null ? sourcePart.Uri.OriginalString + "|" : "") + relationshipId;
            // Checked again here so that calls arriving through the public ExtractImageData and
            // the name and type lookups share entries with GetImageSource.
            if (_imageCache.ContainsKey(cacheKey))
                return _imageCache[cacheKey];

            byte[] data;
            using (var stream = part.GetStream(FileMode.Open, FileAccess.Read))
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                data = ms.ToArray();
            }

            var contentType = part.ContentType;
            // The extension is computed in every mode but used only when naming external files.
            var ext = GetImageExtension(contentType, part.Uri.OriginalString);

            var image = new ExtractedImage
            {
                Data = data,
                ContentType = contentType
            };

            // Modes other than the two handled cases leave Source null while the bytes are still
            // cached.
            switch (_options.ImageMode)
            {
                case ImageEmbeddingMode.Base64DataUri:
                    {
                        var base64 = Convert.ToBase64String(data);
                        image.Source = string.Format(
                            CultureInfo.InvariantCulture,
                            "data:{0};base64,{1}",
                            contentType,
                            base64);
                        break;
                    }

                case ImageEmbeddingMode.ExternalFiles:
                    {
                        _imageCounter++;
                        // Example: the third new image with type image/png becomes
                        // "image0003.png".
                        var fileName = string.Format(CultureInfo.InvariantCulture, "image{0:D4}{1}", _imageCounter, ext);
                        var outputDir = _options.ResolvedImageOutputDirectory;
                        // RelativePath is where the file is meant to be written, while Source is
                        // the URL that goes into the HTML.
                        image.RelativePath = Path.Combine(outputDir, fileName);
                        var alias = _options.ResolvedImageAlias;
                        // Trimming the trailing slash makes aliases "img" and "img/" both give
                        // "img/image0003.png".
                        image.Source = alias.TrimEnd('/') + "/" + fileName;
                        break;
                    }
            }

            _imageCache[cacheKey] = image;
            return image;
        }

        //==========================================

        private string GetImageExtension(string contentType, string uriString)
        {
            if (!string.IsNullOrEmpty(contentType))
            {
                // The comparison is case-insensitive, so "IMAGE/PNG" also maps to ".png".
                switch (contentType.ToLowerInvariant())
                {
                    case "image/jpeg":
                    case "image/jpg":
                        return ".jpg";
                    case "image/png":
                        return ".png";
                    case "image/gif":
                        return ".gif";
                    case "image/bmp":
                        return ".bmp";
                    case "image/tiff":
                        return ".tiff";
                    case "image/svg+xml":
                        return ".svg";
                    case "image/emf":
                    case "image/x-emf":
                        return ".emf";
                    case "image/wmf":
                    case "image/x-wmf":
                        return ".wmf";
                }
            }

            // Unknown or missing content types fall back to the part's own extension, e.g.
            // "/word/media/image1.jpeg" gives ".jpeg".
            if (!string.IsNullOrEmpty(uriString))
            {
                var extFromUri = Path.GetExtension(uriString);
                if (!string.IsNullOrEmpty(extFromUri))
                    return extFromUri;
            }

            // Used when neither the content type nor the URI supplies an extension.
            return ".png";
        }

        //==========================================

        private sealed class ExtractedImage
        {
            /// <summary>
            /// Data holds the raw part bytes. Source is the value for the HTML src attribute, and
            /// RelativePath is set only in ExternalFiles mode.
            /// </summary>
            internal byte[] Data { get; set; }
            internal string Source { get; set; }
            internal string ContentType { get; set; }
            internal string RelativePath { get; set; }
        }

        //==========================================
    }
}
