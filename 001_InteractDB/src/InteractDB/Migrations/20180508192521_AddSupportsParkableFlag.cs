/*
 * Migrating up adds one non-nullable boolean column to an existing table, and migrating down drops
 * it again; both name the column and table through the same string table lookups.
 */
namespace InteractDB.Migrations
{
    using Microsoft.EntityFrameworkCore.Migrations;
    using Microsoft.EntityFrameworkCore;
    using Strings;

    public partial class AddSupportsParkableFlag : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The false default gives rows already in the table a value, since a non-nullable
            // column is added to them too.
            migrationBuilder.AddColumn<bool>(
                name: StringTable.GetString(12014),
                table: StringTable.GetString(9534),
                nullable: false,
                defaultValue: false);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // These lookups must match those in Up, or Down would not remove the column that Up
            // added.
            migrationBuilder.DropColumn(
                name: StringTable.GetString(12014),
                table: StringTable.GetString(9534));
        }
    }
}
