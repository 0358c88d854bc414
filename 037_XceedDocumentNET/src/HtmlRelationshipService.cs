using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using Xceed.Document.NET;

namespace Xceed.Document.NET
{
	/// <summary>
	/// Service for managing OpenXML relationships in HTML import/export scenarios.
	/// Provides methods to resolve relationships for images, hyperlinks, and other external references.
	/// </summary>
	internal sealed class HtmlRelationshipService
	{
		#region Private Fields

		private readonly Document _document;
		/// <summary>
		/// Nothing in this class reads or fills this cache; every lookup goes to the package
		/// directly.
		/// </summary>
		private readonly Dictionary<string, PackageRelationship> _cachedRelationships;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the HtmlRelationshipService class.
		/// </summary>
		/// <param name="document">The document to manage relationships for.</param>
		internal HtmlRelationshipService( Document document )
		{
			if( document == null )
				throw new ArgumentNullException( nameof( document ) );

			_document = document;
			_cachedRelationships = new Dictionary<string, PackageRelationship>();
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resolves a relationship ID to its target URI.
		/// </summary>
		/// <param name="relationshipId">The relationship ID to resolve.</param>
		/// <param name="sourcePart">Optional source part (defaults to document part).</param>
		/// <returns>The target URI, or null if not found.</returns>
		internal Uri ResolveRelationshipTarget( string relationshipId, PackagePart sourcePart = null )
		{
			if( string.IsNullOrEmpty( relationshipId ) )
				return null;

			// When no source part is given, lookups run against the document's main part.
			// Relationship IDs are only unique within one part, so the caller must pass the part
			// that holds the ID.
			PackagePart part = sourcePart ?? _document.PackagePart;

			// Any failure, such as an unknown ID, returns null instead of throwing.
			try
			{
				PackageRelationship relationship = part.GetRelationship( relationshipId );
				if( relationship != null )
				{
					return relationship.TargetUri;
				}
			}
			catch
			{
				// Relationship not found or invalid
			}

			return null;
		}

		/// <summary>
		/// Resolves a relationship ID to its target PackagePart.
		/// </summary>
		/// <param name="relationshipId">The relationship ID to resolve.</param>
		/// <param name="sourcePart">Optional source part (defaults to document part).</param>
		/// <returns>The target PackagePart, or null if not found.</returns>
		internal PackagePart ResolveRelationshipPart( string relationshipId, PackagePart sourcePart = null )
		{
			Uri targetUri = ResolveRelationshipTarget( relationshipId, sourcePart );
			if( targetUri == null )
				return null;

			try
			{
				// Convert relative URI to absolute URI
				Uri partUri = PackUriHelper.ResolvePartUri( ( sourcePart ?? _document.PackagePart ).Uri, targetUri );
				return _document._package.GetPart( partUri );
			}
			catch
			{
				// Part not found or invalid
			}

			return null;
		}

		/// <summary>
		/// Resolves a hyperlink relationship to its target URI.
		/// </summary>
		/// <param name="relationshipId">The relationship ID for the hyperlink.</param>
		/// <param name="sourcePart">Optional source part (defaults to document part).</param>
		/// <returns>The hyperlink URI, or null if not found.</returns>
		internal string ResolveHyperlinkUri( string relationshipId, PackagePart sourcePart = null )
		{
			if( string.IsNullOrEmpty( relationshipId ) )
				return null;

			PackagePart part = sourcePart ?? _document.PackagePart;

			try
			{
				PackageRelationship relationship = part.GetRelationship( relationshipId );
				// Only external targets are returned. A relationship that points inside the
				// package returns null even when the ID exists.
				if( relationship != null && relationship.TargetMode == TargetMode.External )
				{
					// OriginalString keeps the URI text exactly as it was stored, with no
					// normalizing.
					return relationship.TargetUri.OriginalString;
				}
			}
			catch
			{
				// Relationship not found or invalid
			}

			return null;
		}

		/// <summary>
		/// Gets all relationships of a specific type.
		/// </summary>
		/// <param name="relationshipType">The relationship type to search for.</param>
		/// <param name="sourcePart">Optional source part (defaults to document part).</param>
		/// <returns>Enumerable of matching relationships.</returns>
		internal IEnumerable<PackageRelationship> GetRelationshipsByType( string relationshipType, PackagePart sourcePart = null )
		{
			PackagePart part = sourcePart ?? _document.PackagePart;
			// Unlike the resolve methods, nothing is caught here, so errors from the package reach
			// the caller.
			return part.GetRelationshipsByType( relationshipType );
		}

		#endregion
	}
}
