/*
 * Tests DatabaseContactData, the editable view of one stored contact, against a migrated SQLite
 * file that each test's constructor seeds with one contact in a Sales account. Each test edits
 * through one datasource, calls CommitChanges, and reads back through a new
 * DatabaseContactDatasourceImpl on the same path, so only what reached the file is seen. The tests
 * cover field changes, phone numbers, the default number, images, and input that the contact
 * refuses.
 */
using System;
using System.IO;
using System.Linq;
using Fensatix.Interact.Data.Contacts;
using InteractDB.Data.Contacts;
using InteractDB.DataAccess.Contacts;
using Microsoft.EntityFrameworkCore;
using Strings;
using Xunit;

namespace InteractDB.Tests
{
    public class DatabaseContactDataTests : IDisposable
    {
        /// <summary>
        /// A minimal CommonPhoneNumberFormat to pass to AddPhoneNumber; the record's positional
        /// properties satisfy the interface.
        /// </summary>
        record Number(PhoneNumberType Type, string Label, string PhoneNumber) : CommonPhoneNumberFormat;

        readonly string folder = Directory.CreateTempSubdirectory("contactdata").FullName;
        readonly string path;

        public DatabaseContactDataTests()
        {
            path = Path.Combine(folder, "Interact.db");
            using (var db = new InteractDbContext(path))
            {
                db.Database.Migrate();
                var session = new ServerSession { MacAddress = "00:11:22:33:44:55", UserName = "201" };
                var account = new SourceAccount { ServerSession = session, SourceName = "Outlook", Group = "Sales" };
                db.Add(new Contact { Source = account, FirstName = "Ada", LastName = "Lovelace", CanEdit = true });
                db.SaveChanges();
            }
        }

        public void Dispose() => Directory.Delete(folder, true);

        /// <summary>
        /// Opens a new datasource on every call, so the returned contact carries no uncommitted
        /// edits from an earlier instance.
        /// </summary>
        DatabaseContactData Reopen() => new DatabaseContactDatasourceImpl(path).Contacts.Single();

        [Fact]
        public void ChangesMadeThroughTheContactAreReadBackByANewDatasource()
        {
            var contact = new DatabaseContactDatasourceImpl(path).Contacts.Single();
            Assert.Equal(("Ada", "Lovelace", true), (contact.FirstName, contact.LastName, contact.CanEdit));
            Assert.Equal("Sales", contact.Group.Name);
            contact.FirstName = "Augusta";
            contact.MiddleName = "Ada";
            contact.Organization = "Analytical Engines";
            contact.IsFavorite = true;
            contact.Parkable = true;
            contact.AddPhoneNumber(new Number(PhoneNumberType.Work, "work", "5550100"));
            // AddPhoneNumber returns the stored number, and that object is what DefaultNumber
            // accepts. The check below sorts the numbers, so it does not depend on the order in
            // which they come back.
            var mobile = contact.AddPhoneNumber(new Number(PhoneNumberType.Mobile, "mobile", "5550199"));
            contact.DefaultNumber = mobile;
            contact.AddOrReplaceImage(new ContactImageParameters { UniqueId = "img-1", Bytes = new byte[] { 7, 8, 9 } });
            contact.CommitChanges();

            var read = Reopen();
            Assert.Equal(("Augusta", "Ada", "Analytical Engines", true, true),
                (read.FirstName, read.MiddleName, read.Organization, read.IsFavorite, read.Parkable));
            Assert.Equal(new[] { "5550100", "5550199" }, read.PhoneNumbers.Select(n => n.PhoneNumber).OrderBy(n => n));
            Assert.Equal((PhoneNumberType.Mobile, "mobile", "5550199"), (read.DefaultNumber.Type, read.DefaultNumber.Label, read.DefaultNumber.PhoneNumber));
            Assert.True(read.Image.HasImage);
            Assert.Equal("img-1", read.Image.UniqueId);
            Assert.Equal(new byte[] { 7, 8, 9 }, read.Image.Bytes);
            // The string form starts with the row id, which is 1 for the only contact in a new
            // file, followed by the last name, a comma, and then the first and middle names.
            Assert.StartsWith("Contact #1: 'Lovelace, Augusta Ada", read.ToString());
        }

        [Fact]
        public void NumbersAndImagesThatLackWhatTheyNeedAreRefused()
        {
            var contact = Reopen();
            // A number with an empty number string is refused with its own exception. A number
            // added through a second datasource is not one of this contact's numbers, so assigning
            // it as the default throws ArgumentException.
            Assert.Throws<MissingPhoneNumberNumberException>(() => contact.AddPhoneNumber(new Number(PhoneNumberType.Home, "home", "")));
            Assert.Throws<ArgumentException>(() => contact.DefaultNumber = new DatabaseContactDatasourceImpl(path).Contacts.Single()
                .AddPhoneNumber(new Number(PhoneNumberType.Home, "home", "5550111")));
            Assert.Throws<MissingImageUniqueIdException>(() => contact.AddOrReplaceImage(new ContactImageParameters { Bytes = new byte[] { 1 } }));
            Assert.Throws<MissingImageBytesException>(() => contact.AddOrReplaceImage(new ContactImageParameters { UniqueId = "img" }));
            // A UniqueId alone does not make an image valid: with only bytes the image is refused,
            // with only a UniqueId it is refused for missing bytes, and with bytes plus a
            // ServerImageId it is kept.
            Assert.True(contact.AddOrReplaceImage(new ContactImageParameters { ServerImageId = "srv-9", Bytes = new byte[] { 1 } }).HasImage);
            // The refused number was never added, and the valid one went to the other datasource's
            // contact, so this contact still has no numbers.
            Assert.Empty(contact.PhoneNumbers);
        }

        [Fact]
        public void TheDefaultNumberIsHeldUntilCommit()
        {
            var contact = Reopen();
            var home = contact.AddPhoneNumber(new Number(PhoneNumberType.Home, "home", "5550111"));
            contact.DefaultNumber = home;
            Assert.Equal("5550111", contact.DefaultNumber.PhoneNumber);
            // The wrapper reports the new default at once, while the underlying entity's
            // DefaultNumber stays null until CommitChanges. Setting null and committing later
            // clears the default in the file.
            Assert.Null(contact.contact.DefaultNumber);

            contact.CommitChanges();
            Assert.Equal("5550111", Reopen().DefaultNumber.PhoneNumber);

            contact.DefaultNumber = null;
            contact.CommitChanges();
            Assert.Null(Reopen().DefaultNumber);
        }

        [Fact]
        public void ARemovedNumberIsGoneAfterCommit()
        {
            var contact = Reopen();
            contact.AddPhoneNumber(new Number(PhoneNumberType.Home, "home", "5550111"));
            contact.AddPhoneNumber(new Number(PhoneNumberType.Work, "work", "5550100"));
            contact.CommitChanges();

            var read = Reopen();
            // The removal shows in PhoneNumbers before the commit, but only the commit removes the
            // row from the file.
            read.RemovePhoneNumber(read.PhoneNumbers.Single(n => n.Label == "home"));
            Assert.Equal("work", read.PhoneNumbers.Single().Label);
            read.CommitChanges();

            Assert.Equal("5550100", Reopen().PhoneNumbers.Single().PhoneNumber);
        }

        [Fact]
        public void AReplacedImageKeepsOneImageAndAClearedOneLeavesNone()
        {
            var contact = Reopen();
            contact.AddOrReplaceImage(new ContactImageParameters { UniqueId = "first", Bytes = new byte[] { 1 } });
            contact.CommitChanges();
            var read = Reopen();
            read.AddOrReplaceImage(new ContactImageParameters { UniqueId = "second", Bytes = new byte[] { 2, 2 } });
            read.CommitChanges();
            Assert.Equal("second", Reopen().Image.UniqueId);
            Assert.Equal(new byte[] { 2, 2 }, Reopen().Image.Bytes);

            read.ClearImage();
            Assert.False(read.Image.HasImage);
            read.CommitChanges();
            Assert.False(Reopen().Image.HasImage);
            // Replacing an image leaves a single image. Clearing and committing deletes both the
            // image row and its bytes row, so both tables end up empty.
            using (var db = new InteractDbContext(path))
                Assert.Equal((0, 0), (db.ContactImages.Count(), db.ContactImageBytes.Count()));
        }
    }
}
