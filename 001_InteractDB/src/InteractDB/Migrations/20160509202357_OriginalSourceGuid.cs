/*
 * Adds a nullable text column, OriginalSourceGuid, to the Contact table when the migration is
 * applied, and drops it when rolled back, so Up and Down mirror each other.
 */
using InteractDB;
using Microsoft.EntityFrameworkCore.Migrations;

namespace InteractDB.Migrations
{
    public partial class OriginalSourceGuid : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable so rows already in the table are left without a value.
            migrationBuilder.AddColumn<string>(
                name: "OriginalSourceGuid",
                table: "Contact",
                nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Any values stored in the column are lost when it is dropped.
            migrationBuilder.DropColumn(
                name: "OriginalSourceGuid",
                table: "Contact");
        }
    }
}
