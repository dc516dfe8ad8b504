/*
 * Creates a new OtherFilterTypeValueResolver on each Create call. It serves five filter types
 * through one shared resolver: Date, Text, Drill, NewText and NewDate.
 */
using Dashboard.Backend.Domain.Interfaces.Factories;
using Dashboard.Backend.Domain.Interfaces.Resolvers;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Backend.Domain.Resolvers.FilterTypeResolvers;

namespace Dashboard.Backend.Domain.Factories.FilterTypeValueFactories
{
    public class OtherFilterTypeValueResolverFactory : IFilterTypeValueResolverFactory
    {
        public IFilterTypeValueResolver Create()
        {
            return new OtherFilterTypeValueResolver();
        }

        public bool AppliesTo(FilterTypeEnum type)
        {
            // Unlike the query-side OtherFilterTypeQueryResolverFactory, this also accepts NewText
            // and NewDate. Any value not listed, such as Select or Multi, falls through to false.
            return type switch
            {

                FilterTypeEnum.Date or
                FilterTypeEnum.Text or
                FilterTypeEnum.Drill or
                FilterTypeEnum.NewText or
                FilterTypeEnum.NewDate => true,
                _ => false,
            };
        }
    }
}
