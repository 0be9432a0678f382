/*
 * ArgumentException types for contact parameters that lack a required part: a phone number without
 * a number, and an image without an id or without bytes. Each message is built from the parameters
 * given.
 */
using System;

namespace Fensatix.Interact.Data.Contacts
{
    public class MissingPhoneNumberNumberException : ArgumentException
    {
        /// <summary>
        /// The message reads parameters.Label, so null parameters throw while the exception is
        /// being built.
        /// </summary>
        public MissingPhoneNumberNumberException(CommonPhoneNumberFormat parameters)
            : base("The phone number to add has no number (label '" + parameters.Label + "').")
        {
        }
    }

    public class MissingImageUniqueIdException : ArgumentException
    {
        public MissingImageUniqueIdException(ContactImageParameters parameters)
            : base("The image has neither a unique id nor a server image id.")
        {
        }
    }

    public class MissingImageBytesException : ArgumentException
    {
        /// <summary>
        /// The image is named by UniqueId, or by ServerImageId when UniqueId is null; when both are
        /// null, the quotes in the message are empty.
        /// </summary>
        public MissingImageBytesException(ContactImageParameters parameters)
            : base("The image '" + (parameters.UniqueId ?? parameters.ServerImageId) + "' has no bytes.")
        {
        }
    }
}
