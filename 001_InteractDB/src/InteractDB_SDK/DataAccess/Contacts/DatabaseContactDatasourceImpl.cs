/*
 * A single InteractDbContext serves this object for its whole life. Contacts loads every contact
 * with its numbers, default number, image with its bytes, and source, ordered by id. Each Contact
 * entity is wrapped in a DatabaseContactData that is reused whenever the same entity comes back.
 * The wrappers stage adds and removals through the internal methods. CommitChanges saves, has each
 * handed-out wrapper flush its default number, and saves again. DBLock guards the context and the
 * wrappers' reads.
 */
using System.Collections.Generic;
using System.Linq;
using Fensatix.Interact.Data.Contacts;
using InteractDB.Data.Contacts;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Strings;

namespace InteractDB.DataAccess.Contacts {
    /// <summary>
    /// The stored contacts of one contacts database file, and the changes made to them until CommitChanges.
    /// </summary>
    public class DatabaseContactDatasourceImpl {
        readonly InteractDbContext context;
        /// <summary>
        /// Within one context a tracking query returns the same Contact instance for the same row,
        /// so repeated reads of Contacts give the same wrappers and their pending edits.
        /// </summary>
        readonly Dictionary<Contact, DatabaseContactData> handedOut = new Dictionary<Contact, DatabaseContactData>();

        /// <summary>
        /// This lock is shared with the wrapper classes, whose property getters take it.
        /// </summary>
        internal object DBLock { get; } = new object();

        public DatabaseContactDatasourceImpl(string databasePath) {
            context = new InteractDbContext(databasePath);
            // Migrate on construction gives a new file its schema before the first query.
            context.Database.Migrate();
        }

        public IReadOnlyList<DatabaseContactData> Contacts {
            get {
                lock (DBLock) {
                    // AsEnumerable moves HandOut to memory, where it can run. ToList finishes the
                    // query while DBLock is still held.
                    return context.Contacts
                        .Include(c => c.PhoneNumbers)
                        .Include(c => c.DefaultNumber)
                        .Include(c => c.Image).ThenInclude(i => i.ImageBytes)
                        .Include(c => c.Source)
                        .OrderBy(c => c.ContactId)
                        .AsEnumerable()
                        .Select(HandOut)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// HandOut takes no lock of its own; the Contacts getter calls it only while holding
        /// DBLock.
        /// </summary>
        DatabaseContactData HandOut(Contact contact) {
            DatabaseContactData data;
            if (!handedOut.TryGetValue(contact, out data))
                handedOut[contact] = data = new DatabaseContactData(this, contact);
            return data;
        }

        internal EntityEntry<ContactPhoneNumber> AddContactPhoneNumber(CommonPhoneNumberFormat parameters) {
            // Adding only stages the row; no contact is linked to it here.
            return context.ContactPhoneNumbers.Add(new ContactPhoneNumber {
                Type = parameters.Type,
                Label = parameters.Label,
                PhoneNumber = parameters.PhoneNumber
            });
        }

        internal void DeletePhoneNumber(ContactPhoneNumber phoneNumber) {
            context.ContactPhoneNumbers.Remove(phoneNumber);
        }

        /// <summary>
        /// The existing image row and its bytes row are reused, which relies on ImageBytes being
        /// loaded, as the Contacts query includes it. A contact without an image gets new image and
        /// bytes rows. Example: the program's call with "portrait" and 4 bytes creates both rows
        /// and fills them.
        /// </summary>
        internal EntityEntry<ContactImage> SetContactImage(ContactImageParameters parameters, Contact contact) {
            var image = contact.Image;
            if (image == null) {
                image = new ContactImage { ImageBytes = new ContactImageBytes() };
                contact.Image = image;
                context.ContactImages.Add(image);
            }
            image.UniqueId = parameters.UniqueId;
            image.ServerImageId = parameters.ServerImageId;
            image.ImageBytes.Bytes = parameters.Bytes;
            return context.Entry(image);
        }

        internal void DeleteContactImage(ContactImage image) {
            context.ContactImages.Remove(image);
        }

        /// <summary>
        /// The first save stores the pending adds and removals before any wrapper's
        /// FlushDefaultNumber runs; the second save stores what those calls changed. Both saves run
        /// under DBLock so the getters never read in the middle of a save.
        /// </summary>
        public void CommitChanges() {
            lock (DBLock) {
                context.SaveChanges();
                foreach (var contact in handedOut.Values)
                    contact.FlushDefaultNumber();
                context.SaveChanges();
            }
        }
    }
}
