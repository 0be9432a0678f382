/*
 * Applying this migration adds one non-nullable boolean column to an existing table, and rolling
 * it back drops that column, so Up and Down undo each other.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Strings;

namespace InteractDB.Migrations
{
    public partial class AddParkable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default gives existing rows a value, since the column is non-nullable.
            migrationBuilder.AddColumn<bool>(
                name: StringTable.GetString(11997),
                table: StringTable.GetString(9623),
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any values stored in the column are lost.
            migrationBuilder.DropColumn(
                name: StringTable.GetString(11997),
                table: StringTable.GetString(9623));
        }
    }
}
