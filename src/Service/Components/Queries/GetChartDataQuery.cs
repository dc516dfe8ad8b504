/*
 * A MediatR request that carries a data component request DTO and is answered with a single
 * ComponentDataDto describing chart data.
 */
using Dashboard.Backend.Domain.Models;
using Dashboard.Backend.Domain.Models.Components;
using Dashboard.Backend.Domain.Models.Enums;
using Dashboard.Dto.DataRequest;
using Dashboard.Dto.Enums;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace Dashboard.Backend.Service.Components.Queries;

public record GetChartDataQuery(DataComponentRequestDto DataComponentRequestDto) : IRequest<ComponentDataDto>;
