namespace Dashboard.Backend.Domain.Resolvers.ChartBuilderResolvers
{
    /// <summary>
    /// Date-format attributes carried by DateGroupingEnum members.
    /// </summary>
    public static class ChartBuilderResolverHelper
    {
        [AttributeUsage(AttributeTargets.Field)]
        public class DateFormatAttribute(string format) : Attribute
        {
            public string Format { get; } = format;
        }

        [AttributeUsage(AttributeTargets.Field)]
        public class DateOracleFormatAttribute(string format) : Attribute
        {
            public string Format { get; } = format;
        }

        /// <summary>
        /// {x} in the format stands for the column expression.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class DateSqlFormatAttribute(string format) : Attribute
        {
            public string Format { get; } = format;
        }
    }
}
