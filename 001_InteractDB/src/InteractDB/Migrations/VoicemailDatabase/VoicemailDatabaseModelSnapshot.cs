/*
 * Snapshot of the VoicemailDbContext model as EF Core last recorded it, declaring the Contact and
 * Voicemail entity types with their properties, keys and tables. EF Core tooling compares the live
 * model against what BuildModel declares here to work out what the next generated migration must
 * change. Editing this file by hand therefore changes what future migrations will contain.
 */
using InteractDB;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Strings
{
    [DbContext(typeof(VoicemailDbContext))]
    partial class VoicemailDatabaseModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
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

                    // ContactId is the primary key of Contact, and the database generates its
                    // values on insert, as declared above.
                    b.HasKey("ContactId");

                    b.ToTable("Contact");
                });

            // As in the migration's target model, this entity's type name and several property
            // names are looked up through StringTable.GetString while the model is built.
            modelBuilder.Entity(StringTable.GetString(12252), b =>
                {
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
