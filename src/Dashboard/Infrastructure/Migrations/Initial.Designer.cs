using Dashboard.Backend.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

#pragma warning disable 219, 612, 618

namespace Dashboard.Infrastructure.Migrations
{
    [DbContext(typeof(EfDashboardDbContext))]
    [Migration("20251230104630_Initial")]
    /// <inheritdoc />
    public partial class Initial : Migration
    {
        public Initial()
        {
        }
    }
}
