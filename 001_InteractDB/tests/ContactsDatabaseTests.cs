/*
 * Tests the contacts database context against a real SQLite file in a temporary folder that each
 * test gets for itself and that Dispose removes. One test migrates an empty file through every
 * migration and saves a contact with its account, session, numbers and image, plus a user setting.
 * It then reopens the file with a new context to check that every value round-trips. The other
 * test compares the model that one migration carries with the current context's model.
 */
using System;
using System.IO;
using System.Linq;
using InteractDB.Data.Contacts;
using Microsoft.EntityFrameworkCore;
using Strings;
using Xunit;

namespace InteractDB.Tests
{
    public class ContactsDatabaseTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder and
        /// database file, and Dispose deletes the folder recursively.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory("contacts").FullName;
        string DatabasePath => Path.Combine(folder, "Interact.db");

        public void Dispose() => Directory.Delete(folder, true);

        [Fact]
        public void NewFileMigratesThroughTheWholeChainAndKeepsWhatIsSaved()
        {
            using (var db = new InteractDbContext(DatabasePath))
            {
                // A new file has all 19 migrations pending. Both this count and the name of the
                // last applied migration must change when a migration is added.
                Assert.Equal(19, db.Database.GetPendingMigrations().Count());
                db.Database.Migrate();
                Assert.Equal("20180716170944_AddNotifyOnPark", db.Database.GetAppliedMigrations().Last());

                var session = new ServerSession { MacAddress = "00:11:22:33:44:55", UserName = "201", DeprecatedSyncFromOutlook = true, SupportsNotifyOnParkFlag = true };
                var account = new SourceAccount { ServerSession = session, SourceName = "Outlook", Group = "Sales", SharedGlobally = true, DeviceNameDescription = "Desk" };
                var mobile = new ContactPhoneNumber { Type = Fensatix.Interact.Data.Contacts.PhoneNumberType.Mobile, Label = "mobile", PhoneNumber = "5551234" };
                var contact = new Contact
                {
                    Source = account, FirstName = "Ada", LastName = "Lovelace", VoiceMailEnabled = true, NotifyOnPark = true,
                    PhoneNumbers = new() { mobile },
                    Image = new ContactImage { UniqueId = "img-1", ImageBytes = new ContactImageBytes { Bytes = new byte[] { 1, 2, 3 } } }
                };
                db.Add(contact);
                db.Add(new UserSetting { UserName = "201", Key = "Theme", Value = "Dark" });
                // DefaultNumber is set only after the first SaveChanges has stored the number row,
                // and it is written by a second call. This covers a contact that points to one of
                // its own numbers.
                db.SaveChanges();
                contact.DefaultNumber = mobile;
                db.SaveChanges();
            }

            using (var db = new InteractDbContext(DatabasePath))
            {
                // The second context opens the same file, so nothing is pending and Migrate
                // applies nothing. The queries below read from the file, not from the first
                // context's tracked objects.
                Assert.Empty(db.Database.GetPendingMigrations());
                db.Database.Migrate();
                var contact = db.Contacts
                    .Include(c => c.PhoneNumbers).Include(c => c.DefaultNumber)
                    .Include(c => c.Image).ThenInclude(i => i.ImageBytes)
                    .Include(c => c.Source).ThenInclude(s => s.ServerSession)
                    .Single();
                Assert.Equal(("Ada", "Lovelace", true, true), (contact.FirstName, contact.LastName, contact.VoiceMailEnabled, contact.NotifyOnPark));
                Assert.Equal("5551234", contact.PhoneNumbers.Single().PhoneNumber);
                Assert.Equal("5551234", contact.DefaultNumber.PhoneNumber);
                Assert.Equal(new byte[] { 1, 2, 3 }, contact.Image.ImageBytes.Bytes);
                Assert.Equal(("Sales", true, "Desk"), (contact.Source.Group, contact.Source.SharedGlobally, contact.Source.DeviceNameDescription));
                Assert.Equal((true, true), (contact.Source.ServerSession.DeprecatedSyncFromOutlook, contact.Source.ServerSession.SupportsNotifyOnParkFlag));
                Assert.Equal("Dark", db.UserSettings.Single(s => s.UserName == "201" && s.Key == "Theme").Value);
            }
        }

        [Fact]
        public void TheUserSettingsMigrationsTargetModelMapsEachEntityAsTheContextDoes()
        {
            using (var db = new InteractDbContext(DatabasePath))
            {
                // For each entity in the snapshot model that this migration carries, the current
                // context must map a type of the same name to the same table and must have every
                // property and navigation that the snapshot lists. Members that exist only on the
                // current side are not checked.
                foreach (var entity in new InteractDB.Migrations.AddUserSettingsCase35427().TargetModel.GetEntityTypes())
                {
                    var current = db.Model.FindEntityType(entity.Name);
                    Assert.Equal(current.GetTableName(), entity.GetTableName());
                    Assert.All(entity.GetProperties(), p => Assert.NotNull(current.FindProperty(p.Name)));
                    Assert.All(entity.GetNavigations(), n => Assert.NotNull(current.FindNavigation(n.Name)));
                }
            }
        }
    }
}
