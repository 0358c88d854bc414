namespace OpenSearch {
    /// <summary>
    /// Indicates what kind of query substitution a query parameter supports.
    /// </summary>
    public enum TemplateParameterKind {
        /// <summary>
        /// Parameter always requires a substitution.
        /// </summary>
        RequiredSubstitution,
        /// <summary>
        /// Parameter does not always require a substitution.
        /// </summary>
        OptionalSubstitution,
        /// <summary>
        /// Parameter requires a certain literal value.
        /// </summary>
        Literal
    }
}
