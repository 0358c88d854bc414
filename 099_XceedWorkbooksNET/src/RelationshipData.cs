/*
 * Holds one package relationship: an id built from a number, plus target, target mode and type
 * strings that are set afterwards.
 */
using System;

namespace Xceed.Workbooks.NET
{
  internal abstract class RelationshipData
  {
    internal RelationshipData( int id )
    {
      // An id of 3 yields "rId3"; the setter is private, so the id is fixed once constructed.
      this.Id = "rId" + id.ToString();
    }

    internal string Id
    {
      get;
      private set;
    }

    internal string Target
    {
      get;
      set;
    }

    internal string TargetMode
    {
      get;
      set;
    }

    internal string Type
    {
      get;
      set;
    }
  }
}
