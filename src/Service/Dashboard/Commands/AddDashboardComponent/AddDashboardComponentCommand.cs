/*
 * Request record to link a component to a dashboard, with the acting user and the control holding
 * it.
 */
using Dashboard.Dto.ApiResponse;
using FluentValidation;
using MediatR;
using System;

namespace Dashboard.Backend.Service.Dashboard.Commands.AddDashboardComponent
{
    public record AddDashboardComponentCommand(Guid DashboardId,Guid ComponetId,string SwitchConfiguration,Guid UserId,Guid ControlId) : IRequest<BooleanDto>;
}
