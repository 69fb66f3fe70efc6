/*
 * Checks the protobuf reflection data for the Essential Contacts API, and that a Contact survives
 * a binary round trip with value equality intact.
 */
using Google.Cloud.EssentialContacts.V1;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Xunit;

namespace Selmelio.Tests;

public class EssentialContactsTests
{
	[Fact]
	public void DescriptorHoldsMessagesAndServiceAndContactRoundTrips()
	{
		var descriptor = ServiceReflection.Descriptor;
		// The message names are compared in order, so reordering the descriptor's message types
		// fails the test even when the set of names is unchanged.
		Assert.Equal(new[] { "Contact", "ListContactsRequest", "ListContactsResponse", "GetContactRequest", "DeleteContactRequest", "CreateContactRequest", "UpdateContactRequest", "ComputeContactsRequest", "ComputeContactsResponse", "SendTestMessageRequest" },
			descriptor.MessageTypes.Select(m => m.Name));
		var service = Assert.Single(descriptor.Services);
		Assert.Equal("EssentialContactsService", service.Name);
		Assert.Equal(7, service.Methods.Count);

		var contact = new Contact { Name = "organizations/1/contacts/2", Email = "a@example.com", LanguageTag = "en-CA", ValidationState = (ValidationState)2, ValidateTime = Timestamp.FromDateTime(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc)) };
		contact.NotificationCategorySubscriptions.Add(new[] { NotificationCategory.Unspecified, (NotificationCategory)3 });
		var parsed = Contact.Parser.ParseFrom(contact.ToByteArray());
		Assert.Equal(contact, parsed);
		// Distinct uses value equality, so the two equal contacts collapse to one entry and the
		// two requests wrapping them collapse to another, giving 2.
		Assert.Equal(2, new object[] { contact, parsed, new UpdateContactRequest { Contact = contact }, new UpdateContactRequest { Contact = parsed } }.Distinct().Count());
		Assert.Equal(2, parsed.NotificationCategorySubscriptions.Count);
		Assert.Equal(contact.ValidateTime, parsed.ValidateTime);
	}
}
