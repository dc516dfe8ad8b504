/*
 * Carries the English and Arabic names and the component, user and control ids of a MediatR
 * request that answers with a BooleanDto.
 */
using Dashboard.Backend.Domain.Interfaces.Repositeries;
using Dashboard.Backend.Domain.Models.Dashboards;
using Dashboard.Dto.ApiResponse;
using MediatR;

namespace Dashboard.Backend.Service.Dashboard.Commands.CreateDashboard;

public record CreateDashboardCommand
    (string NameEn, string NameAr, Guid ComponentId, Guid UserId, Guid ControlId) : IRequest<BooleanDto>;
