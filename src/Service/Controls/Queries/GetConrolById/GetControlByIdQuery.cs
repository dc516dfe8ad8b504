/*
 * Asks for one control by its Guid, answered with its components.
 */
using Dashboard.Dto.Controls;
using MediatR;
using System;

namespace Dashboard.Backend.Service.Controls.Queries.GetConrolById;

public record GetControlByIdQuery(Guid ControlId) : IRequest<ControlWithComponentsDto>;
