/*
 * Asks for data on the listed filters of a control, with an optional unit value.
 */
using Dashboard.Dto.Filters;
using MediatR;
using System;
using System.Collections.Generic;

namespace Dashboard.Backend.Service.Controls.Queries.GetControlFiltersData;

public record GetControlFiltersDataQuery(
    Guid ControlID,
    List<Guid> FilterIDs,
    string? UnitValue) : IRequest<List<GetFilterDto>>;
