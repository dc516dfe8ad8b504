/*
 * Returns the control that owns a given analysis component as a ControlWithComponentsDto whose
 * component list holds only that component. The handler loads the component by key with its
 * Control navigation included, then copies control fields and component fields into the DTO. The
 * control's configuration is read from its TempConfiguration JSON string with Newtonsoft.Json. A
 * missing component ends the request with an exception rather than an empty result.
 */
using Dashboard.Dto.Controls;
using Dashboard.Backend.Domain.Interfaces;
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Components;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Threading;

namespace Dashboard.Backend.Service.StreamAnalysisComponent.Queries.GetAnalysisControlByComponentId
{
    public record GetAnalysisControlByComponentIdQuery(Guid ComponentId) : IRequest<ControlWithComponentsDto>;
    public class GetAnalysisControlByComponentIdQueryHendler : IRequestHandler<GetAnalysisControlByComponentIdQuery, ControlWithComponentsDto>
    {
        private readonly IRepository<AnalysisComponent> _analysisComponentRepository;
        public GetAnalysisControlByComponentIdQueryHendler(IRepository<AnalysisComponent> analysisComponentRepository)
        {
            _analysisComponentRepository = analysisComponentRepository;
        }
        public async Task<ControlWithComponentsDto> Handle(GetAnalysisControlByComponentIdQuery request, CancellationToken cancellationToken)
        {

            // The second argument asks the repository to include the Control navigation, which the
            // control fields below are read from.
            var component = await _analysisComponentRepository.FindByKey(request.ComponentId, x => x.Control);
            if (component == null)
            {
                throw new Exception("Error database");
            }

            // Configuration comes from deserializing TempConfiguration with Newtonsoft.Json, which
            // throws on a null or malformed string.
            return new ControlWithComponentsDto()
            {
                Id = component.Control.Id,
                Name = component.Control.Name,
                ControlTypeId = component.Control.ControlType,
                Code = component.Control?.Code,
                Configuration = JsonConvert.DeserializeObject<ControlConfigurationDto>(component.Control.TempConfiguration),
                ComponentList = new List<Dto.DataRequest.ComponentDataDto>() {new Dto.DataRequest.ComponentDataDto() {
                            // The single component entry fixes ComponentWidth to "col-12".
                            // IsQueryDependent is read through a cast to IDataComponent, which
                            // throws InvalidCastException if the entity does not implement it. Any
                            // axis label whose navigation is null becomes an empty string.
                            Id = component.Id,
                            Code = component.Code,
                            Name = component.Name,
                            NameAr = component.NameAr,
                            ComponentTypeID = component.ComponentType,
                            ChartTypeID = component.ChartType,
                            IsQueryDependent = ((IDataComponent)component).IsQueryDependent,
                            ComponentWidth = "col-12",
                            IsActive = component.IsActive,
                            ControlId = component.Control.Id,
                            Colors = component.Colors ?? new List<string>(),
                            FirstXAxisLabel = component.FirstXAxis == null ? "" : component.FirstXAxis.DisplayNameEn,
                            SecondXAxisLabel = component.SecondXAxis == null ? "" : component.SecondXAxis.DisplayNameEn,
                            YAxisLabel = component.YAxis == null ? "" : component.YAxis.DisplayNameEn,
                            Title = component.Title,
                            Subtitle=component.SubTitle
                        }
                    } 
            };
        }
    }
}
