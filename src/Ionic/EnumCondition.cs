using System.ComponentModel;


namespace Ionic
{
    /// <summary>
    /// The set of logical conjunctions in this expression. If you have
    /// more than one clause in your filter expression, then you use
    /// logical conjuctions to specify how they are compared. For example,
    /// "size > 1000 AND atime &lt; 2009-01-30" uses an "AND" conjuction.
    /// </summary>
    enum LogicalConjunction
    {
        /// <summary>
        /// No logical conjuction. This value is invalid in a FileSelector.
        /// </summary>
        NONE,

        /// <summary> The AND conjuction. </summary>
        AND,

        /// <summary> the OR conjunction. </summary>
        OR,

        /// <summary> The XOR exclusive disjunction. </summary>
        XOR
    };



    /// <summary>
    /// A ComparisonOperator is used in comparing file attributes in a FileSelector.
    /// </summary>
    enum ComparisonOperator
    {
        /// <summary> Numerically greater-than.</summary>
        [Description(">")]
        GreaterThan,

        /// <summary> Numerically greater-than or equal-to.</summary>
        [Description(">=")]
        GreaterThanOrEqualTo,

        /// <summary> Numerically less-than.</summary>
        [Description("<")]
        LesserThan,

        /// <summary> Numerically less-than or equal-to.</summary>
        [Description("<=")]
        LesserThanOrEqualTo,

        /// <summary> Numerically equal-to.</summary>
        [Description("=")]
        EqualTo,

        /// <summary> Numerically not-equal-to.</summary>
        [Description("!=")]
        NotEqualTo
    }

    /// <summary>
    /// Selects which file timestamp a time clause compares.
    /// </summary>
    enum WhichTime
    {
        atime,
        mtime,
        ctime
    }
}
