/*
 * Schema migration for VoicemailDbContext that adds a nullable string column "_ServerGuid" to the
 * Voicemail and AudioData tables, and drops both again on rollback. Up and Down undo each other.
 * BuildTargetModel records the entity model as it stands once this migration has been applied, and
 * EF Core tooling uses it when comparing models.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using InteractDB;
using Strings;

namespace InteractDB.Migrations.VoicemailDatabaseMigrations
{
    [DbContext(typeof(VoicemailDbContext))]
    [Migration("20200730182008_AddVoicemailServerGuid")]
    public class AddVoicemailServerGuid : Migration
    {

        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing rows get null and no default value is needed.
            migrationBuilder.AddColumn<string>("_ServerGuid", "Voicemail", nullable: true);
            migrationBuilder.AddColumn<string>("_ServerGuid", "AudioData", nullable: true);
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards any server GUIDs already stored in these columns.
            migrationBuilder.DropColumn("_ServerGuid", "Voicemail");
            migrationBuilder.DropColumn("_ServerGuid", "AudioData");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.5");

            modelBuilder.Entity("InteractDB.Data.Contacts.Contact", b =>
                {
                    b.Property<long>("ContactId")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("ChangesetId");

                    b.Property<int>("FirstName");

                    b.Property<string>("LastName");

                    b.Property<string>("MiddleName");

                    b.Property<string>("ServerVoicemailId");

                    b.HasKey("ContactId");

                    b.ToTable("Contact");
                });

            // The entity type name is read from StringTable when the model is built rather than
            // written inline, as are several property names below.
            modelBuilder.Entity(StringTable.GetString(12252), b =>
                {
                    // The database generates the key on insert, so new rows need not supply one.
                    b.Property<long>("ContactId")
                        .ValueGeneratedOnAdd();

                    b.Property<long>("SourceGuid");

                    b.Property<long>("SourceSourceAccountId");

                    b.Property<int>(StringTable.GetString(15925));

                    b.Property<int>(StringTable.GetString(15946));

                    b.Property<int>(StringTable.GetString(15965));

                    b.Property<long>(StringTable.GetString(15992));

                    b.Property<string>(StringTable.GetString(16025));

                    b.Property<string>(StringTable.GetString(16054));

                    b.Property<long>(StringTable.GetString(16081));

                    b.Property<string>("ServerVoicemailId");

                    b.HasKey("ContactId");

                    b.ToTable("Voicemail");
                });
        }
    }
}
