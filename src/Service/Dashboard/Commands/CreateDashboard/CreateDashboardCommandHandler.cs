/*
 * Creates a dashboard after checking that its names are unique. The new dashboard takes its
 * TempConfiguration from a component found through the given control. Nothing is inserted unless
 * both name checks pass and the control and component are found. The new Id is returned in the
 * response Message.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Dto.ApiResponse;
using MediatR;

using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Dashboards;

using Dashboard.Dto;



namespace Dashboard.Backend.Service.Dashboard.Commands.CreateDashboard
{
    public class CreateDashboardCommandHandler : IRequestHandler<CreateDashboardCommand, BooleanDto>
    {
        /// <summary>
        /// Store where the new dashboard is saved and where the name checks run.
        /// </summary>
        private readonly IRepository<DashBoardEntity> _dashboardRepository;
        private readonly IRepository<Component> _componentRepository;

        private readonly IControlRepository _controlRepository;

        public CreateDashboardCommandHandler(IRepository<DashBoardEntity> dashboardRepository, IRepository<Component> componentRepository, IControlRepository controlRepository)
        {
            _dashboardRepository = dashboardRepository;
            _componentRepository = componentRepository;
            _controlRepository = controlRepository;
        }

        public async Task<BooleanDto> Handle(CreateDashboardCommand request, CancellationToken cancellationToken)
        {

            // English names are compared case-insensitively by lowering both sides, so "Sales"
            // blocks "sales"; a null NameEn is passed as null.
            var nameEnLower = request.NameEn?.ToLower();
            var dashboardNameEn = await _dashboardRepository.FindBy(d => d.Name.ToLower().Equals(nameEnLower));
            if (dashboardNameEn.Count > 0)
            {
                throw new Exception("Dashboard Already Exist with the same En Name");

            }
            // Arabic names must match exactly, with no case folding.
            var dashboardNameAr = await _dashboardRepository.FindBy(d => d.NameAr.Equals(request.NameAr));

            if (dashboardNameAr.Count > 0)
            {
                throw new Exception("Dashboard Already Exist  with the same Ar Name");

            }

            // Code is copied from the English name, and CreateDate uses local time.
            var newDashboard = new DashBoardEntity()
            {
                Name = request.NameEn,
                NameAr = request.NameAr,
                Code = request.NameEn,
                ControlType = Domain.Models.Enums.ControlTypeEnum.Dashboard,
                CreatedBy = request.UserId,
                CreateDate = DateTime.Now,
                IsActive = true,
                Configuration = new Domain.Models.Controls.ControlSwitchConfigurationData()
            };
            // If the control or the component is not found, null is returned before anything is inserted.
            var control = await _controlRepository.GetById(request.ControlId, false);
            if (control is null) return null;
            // TempConfiguration is copied from the component's control.
            var component = await control.GetComponentById(request.ComponentId, _controlRepository);
            if (component is null) return null;
            newDashboard.TempConfiguration = component.Control.TempConfiguration;

            // Only reached after both name checks pass and the control and component lookups
            // return values.
            await _dashboardRepository.Insert(newDashboard);

            // The new dashboard's Id, read after Insert, is passed back as a string in Message.
            return new BooleanDto()
            {
                IsSuccess = true,
                Message = newDashboard.Id.ToString()
            };
        }

    }
}
