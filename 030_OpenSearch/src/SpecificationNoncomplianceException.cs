/*
 * Exception thrown when input breaks the OpenSearch specification and strict compliance is
 * requested, as parseTags does for comma-separated tags. It provides the usual four exception
 * constructors, including the protected serialization one, and adds no data of its own.
 */
using System;

namespace OpenSearch
{
    [Serializable]
    public class SpecificationNoncomplianceException : Exception
    {
        // For guidelines regarding the creation of new exception types, 
        // And declaration and implementation of the constructors, See :
        // http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconerrorraisinghandlingguidelines.asp

        public SpecificationNoncomplianceException()
        {
        }

        /// <summary>
        /// The message says which rule was broken, e.g. that tags must be space-separated single
        /// words.
        /// </summary>
        public SpecificationNoncomplianceException(string message)
            : base(message)
        {
        }

        public SpecificationNoncomplianceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor, protected so that derived exception types can chain to it.
        /// </summary>
        protected SpecificationNoncomplianceException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
