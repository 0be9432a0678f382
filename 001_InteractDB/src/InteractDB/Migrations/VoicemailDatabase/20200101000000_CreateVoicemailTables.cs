/*
 * Defines the schema step that creates the Voicemail and AudioData tables in the voicemail
 * database. Its attributes tie it to VoicemailDbContext and give the migration id that Entity
 * Framework Core records once the step is applied. Up creates both tables, and Down drops them
 * again.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Strings;

namespace InteractDB.Migrations.VoicemailDatabaseMigrations
{
    /// <summary>
    /// Creates the inbound voicemails' table and the table of their downloaded audio.
    /// </summary>
    [DbContext(typeof(VoicemailDbContext))]
    [Migration("20200101000000_CreateVoicemailTables")]
    public class CreateVoicemailTables : Migration
    {
        /// <summary>
        /// Each table's _Id carries the SQLite autoincrement annotation, so the database assigns
        /// ids when rows are inserted.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The flags _IsNewInt and _Dismissed are stored as int columns, not bool. Every
            // nullable: false column rejects a row that lacks a value, and only the two string
            // columns of this table may be null.
            migrationBuilder.CreateTable(
                name: "Voicemail",
                columns: table => new
                {
                    _Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    _AttachedAudioId = table.Column<long>(nullable: false),
                    _SenderContactId = table.Column<long>(nullable: false),
                    _SenderDisplay = table.Column<string>(nullable: true),
                    _SentDateUnixSeconds = table.Column<long>(nullable: false),
                    _BlobId = table.Column<long>(nullable: false),
                    _IsNewInt = table.Column<int>(nullable: false),
                    _SenderNumber = table.Column<string>(nullable: true),
                    _RawAudioSize = table.Column<int>(nullable: false),
                    _Dismissed = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Voicemail", x => x._Id);
                });

            // Holds the file name and the length in milliseconds of each piece of audio. No
            // foreign key links it to the Voicemail table, so the two tables can be created or
            // dropped in either order.
            migrationBuilder.CreateTable(
                name: "AudioData",
                columns: table => new
                {
                    _Id = table.Column<long>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    _Filename = table.Column<string>(nullable: true),
                    _DurationMillis = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AudioData", x => x._Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the tables that Up created, which removes every row they held; applying Up
            // again gives empty tables.
            migrationBuilder.DropTable("AudioData");
            migrationBuilder.DropTable("Voicemail");
        }
    }
}
