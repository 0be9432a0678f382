/*
 * Entity Framework Core migration that adds one non-nullable boolean column to an existing table
 * in Up and drops it again in Down.
 */
using InteractDB;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Strings;

namespace InteractDB.Migrations
{
    public partial class CanSetImage : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The default of true fills the column for existing rows, which the non-null rule
            // would otherwise reject.
            migrationBuilder.AddColumn<bool>(
                name: StringTable.GetString(11752),
                table: StringTable.GetString(9623),
                nullable: false,
                defaultValue: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every value stored in this column.
            migrationBuilder.DropColumn(
                name: StringTable.GetString(11752),
                table: StringTable.GetString(9623));
        }
    }
}
