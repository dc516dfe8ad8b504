/*
 * Request record asking for one filter of a control, returning a GetFilterDto.
 */
using Dashboard.Dto.Filters;
using MediatR;
using System;

namespace Dashboard.Backend.Service.Controls.Queries.GetFilter
{
    public record GetFilterQuery(Guid ControlID, Guid FilterID,string OracleControlID=null,string UnitValue=null) : IRequest<GetFilterDto>;
}
