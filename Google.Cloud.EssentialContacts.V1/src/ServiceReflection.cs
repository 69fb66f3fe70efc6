#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Google.Cloud.EssentialContacts.V1 {

  /// <summary>Holder for reflection information generated from google/cloud/essentialcontacts/v1/service.proto</summary>
  public static class ServiceReflection {

    #region Descriptor
    /// <summary>File descriptor for google/cloud/essentialcontacts/v1/service.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime finishes the static constructor before this getter first runs, so a successful
      // build never returns null here. If the build threw, each later read fails with a
      // TypeInitializationException instead of retrying.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor. Every message type listed there reads its schema
    /// through the Descriptor property rather than from this field.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this at most once per application domain, before the first access to any
    /// static member. The decode has to come before the descriptor build, because the build
    /// consumes the decoded bytes.
    /// </summary>
    static ServiceReflection() {
      // The pieces are joined and decoded as one base64 text. Splitting them only at chunk
      // boundaries keeps the decode unchanged, but altering any character would either throw a
      // FormatException or give bytes that the descriptor build rejects. An exception here escapes
      // the static constructor, so the class can no longer be used.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ci9nb29nbGUvY2xvdWQvZXNzZW50aWFsY29udGFjdHMvdjEvc2VydmljZS5w",
            "cm90bxIhZ29vZ2xlLmNsb3VkLmVzc2VudGlhbGNvbnRhY3RzLnYxGhxnb29n",
            "bGUvYXBpL2Fubm90YXRpb25zLnByb3RvGhdnb29nbGUvYXBpL2NsaWVudC5w",
            "cm90bxofZ29vZ2xlL2FwaS9maWVsZF9iZWhhdmlvci5wcm90bxoZZ29vZ2xl",
            "L2FwaS9yZXNvdXJjZS5wcm90bxotZ29vZ2xlL2Nsb3VkL2Vzc2VudGlhbGNv",
            "bnRhY3RzL3YxL2VudW1zLnByb3RvGhtnb29nbGUvcHJvdG9idWYvZW1wdHku",
            "cHJvdG8aIGdvb2dsZS9wcm90b2J1Zi9maWVsZF9tYXNrLnByb3RvGh9nb29n",
            "bGUvcHJvdG9idWYvdGltZXN0YW1wLnByb3RvIuUDCgdDb250YWN0EhEKBG5h",
            "bWUYASABKAlCA+BBAxISCgVlbWFpbBgCIAEoCUID4EECEmkKI25vdGlmaWNh",
            "dGlvbl9jYXRlZ29yeV9zdWJzY3JpcHRpb25zGAMgAygOMjcuZ29vZ2xlLmNs",
            "b3VkLmVzc2VudGlhbGNvbnRhY3RzLnYxLk5vdGlmaWNhdGlvbkNhdGVnb3J5",
            "QgPgQQISGQoMbGFuZ3VhZ2VfdGFnGAQgASgJQgPgQQISTAoQdmFsaWRhdGlv",
            "bl9zdGF0ZRgIIAEoDjIyLmdvb2dsZS5jbG91ZC5lc3NlbnRpYWxjb250YWN0",
            "cy52MS5WYWxpZGF0aW9uU3RhdGUSMQoNdmFsaWRhdGVfdGltZRgJIAEoCzIa",
            "Lmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXA6qwHqQacBCihlc3NlbnRpYWxj",
            "b250YWN0cy5nb29nbGVhcGlzLmNvbS9Db250YWN0EiVwcm9qZWN0cy97cHJv",
            "amVjdH0vY29udGFjdHMve2NvbnRhY3R9EiNmb2xkZXJzL3tmb2xkZXJ9L2Nv",
            "bnRhY3RzL3tjb250YWN0fRIvb3JnYW5pemF0aW9ucy97b3JnYW5pemF0aW9u",
            "fS9jb250YWN0cy97Y29udGFjdH0iiAEKE0xpc3RDb250YWN0c1JlcXVlc3QS",
            "QAoGcGFyZW50GAEgASgJQjDgQQL6QSoSKGVzc2VudGlhbGNvbnRhY3RzLmdv",
            "b2dsZWFwaXMuY29tL0NvbnRhY3QSFgoJcGFnZV9zaXplGAIgASgFQgPgQQES",
            "FwoKcGFnZV90b2tlbhgDIAEoCUID4EEBIm0KFExpc3RDb250YWN0c1Jlc3Bv",
            "bnNlEjwKCGNvbnRhY3RzGAEgAygLMiouZ29vZ2xlLmNsb3VkLmVzc2VudGlh",
            "bGNvbnRhY3RzLnYxLkNvbnRhY3QSFwoPbmV4dF9wYWdlX3Rva2VuGAIgASgJ",
            "IlMKEUdldENvbnRhY3RSZXF1ZXN0Ej4KBG5hbWUYASABKAlCMOBBAvpBKgoo",
            "ZXNzZW50aWFsY29udGFjdHMuZ29vZ2xlYXBpcy5jb20vQ29udGFjdCJWChRE",
            "ZWxldGVDb250YWN0UmVxdWVzdBI+CgRuYW1lGAEgASgJQjDgQQL6QSoKKGVz",
            "c2VudGlhbGNvbnRhY3RzLmdvb2dsZWFwaXMuY29tL0NvbnRhY3QimgEKFENy",
            "ZWF0ZUNvbnRhY3RSZXF1ZXN0EkAKBnBhcmVudBgBIAEoCUIw4EEC+kEqEihl",
            "c3NlbnRpYWxjb250YWN0cy5nb29nbGVhcGlzLmNvbS9Db250YWN0EkAKB2Nv",
            "bnRhY3QYAiABKAsyKi5nb29nbGUuY2xvdWQuZXNzZW50aWFsY29udGFjdHMu",
            "djEuQ29udGFjdEID4EECIo4BChRVcGRhdGVDb250YWN0UmVxdWVzdBJACgdj",
            "b250YWN0GAIgASgLMiouZ29vZ2xlLmNsb3VkLmVzc2VudGlhbGNvbnRhY3Rz",
            "LnYxLkNvbnRhY3RCA+BBAhI0Cgt1cGRhdGVfbWFzaxgDIAEoCzIaLmdvb2ds",
            "ZS5wcm90b2J1Zi5GaWVsZE1hc2tCA+BBASLlAQoWQ29tcHV0ZUNvbnRhY3Rz",
            "UmVxdWVzdBJACgZwYXJlbnQYASABKAlCMOBBAvpBKhIoZXNzZW50aWFsY29u",
            "dGFjdHMuZ29vZ2xlYXBpcy5jb20vQ29udGFjdBJYChdub3RpZmljYXRpb25f",
            "Y2F0ZWdvcmllcxgGIAMoDjI3Lmdvb2dsZS5jbG91ZC5lc3NlbnRpYWxjb250",
            "YWN0cy52MS5Ob3RpZmljYXRpb25DYXRlZ29yeRIWCglwYWdlX3NpemUYAyAB",
            "KAVCA+BBARIXCgpwYWdlX3Rva2VuGAQgASgJQgPgQQEicAoXQ29tcHV0ZUNv",
            "bnRhY3RzUmVzcG9uc2USPAoIY29udGFjdHMYASADKAsyKi5nb29nbGUuY2xv",
            "dWQuZXNzZW50aWFsY29udGFjdHMudjEuQ29udGFjdBIXCg9uZXh0X3BhZ2Vf",
            "dG9rZW4YAiABKAki/QEKFlNlbmRUZXN0TWVzc2FnZVJlcXVlc3QSQgoIY29u",
            "dGFjdHMYASADKAlCMOBBAvpBKgooZXNzZW50aWFsY29udGFjdHMuZ29vZ2xl",
            "YXBpcy5jb20vQ29udGFjdBJCCghyZXNvdXJjZRgCIAEoCUIw4EEC+kEqEihl",
            "c3NlbnRpYWxjb250YWN0cy5nb29nbGVhcGlzLmNvbS9Db250YWN0ElsKFW5v",
            "dGlmaWNhdGlvbl9jYXRlZ29yeRgDIAEoDjI3Lmdvb2dsZS5jbG91ZC5lc3Nl",
            "bnRpYWxjb250YWN0cy52MS5Ob3RpZmljYXRpb25DYXRlZ29yeUID4EECMssP",
            "ChhFc3NlbnRpYWxDb250YWN0c1NlcnZpY2USmAIKDUNyZWF0ZUNvbnRhY3QS",
            "Ny5nb29nbGUuY2xvdWQuZXNzZW50aWFsY29udGFjdHMudjEuQ3JlYXRlQ29u",
            "dGFjdFJlcXVlc3QaKi5nb29nbGUuY2xvdWQuZXNzZW50aWFsY29udGFjdHMu",
            "djEuQ29udGFjdCKhAdpBDnBhcmVudCxjb250YWN0gtPkkwKJASIgL3YxL3tw",
            "YXJlbnQ9cHJvamVjdHMvKn0vY29udGFjdHM6B2NvbnRhY3RaKiIfL3YxL3tw",
            "YXJlbnQ9Zm9sZGVycy8qfS9jb250YWN0czoHY29udGFjdFowIiUvdjEve3Bh",
            "cmVudD1vcmdhbml6YXRpb25zLyp9L2NvbnRhY3RzOgdjb250YWN0ErUCCg1V",
            "cGRhdGVDb250YWN0EjcuZ29vZ2xlLmNsb3VkLmVzc2VudGlhbGNvbnRhY3Rz",
            "LnYxLlVwZGF0ZUNvbnRhY3RSZXF1ZXN0GiouZ29vZ2xlLmNsb3VkLmVzc2Vu",
            "dGlhbGNvbnRhY3RzLnYxLkNvbnRhY3QivgHaQRNjb250YWN0LHVwZGF0ZV9t",
            "YXNrgtPkkwKhATIoL3YxL3tjb250YWN0Lm5hbWU9cHJvamVjdHMvKi9jb250",
            "YWN0cy8qfToHY29udGFjdFoyMicvdjEve2NvbnRhY3QubmFtZT1mb2xkZXJz",
            "LyovY29udGFjdHMvKn06B2NvbnRhY3RaODItL3YxL3tjb250YWN0Lm5hbWU9",
            "b3JnYW5pemF0aW9ucy8qL2NvbnRhY3RzLyp9Ogdjb250YWN0Ev4BCgxMaXN0",
            "Q29udGFjdHMSNi5nb29nbGUuY2xvdWQuZXNzZW50aWFsY29udGFjdHMudjEu",
            "TGlzdENvbnRhY3RzUmVxdWVzdBo3Lmdvb2dsZS5jbG91ZC5lc3NlbnRpYWxj",
            "b250YWN0cy52MS5MaXN0Q29udGFjdHNSZXNwb25zZSJ92kEGcGFyZW50gtPk",
            "kwJuEiAvdjEve3BhcmVudD1wcm9qZWN0cy8qfS9jb250YWN0c1ohEh8vdjEv",
            "e3BhcmVudD1mb2xkZXJzLyp9L2NvbnRhY3RzWicSJS92MS97cGFyZW50PW9y",
            "Z2FuaXphdGlvbnMvKn0vY29udGFjdHMS6wEKCkdldENvbnRhY3QSNC5nb29n",
            "bGUuY2xvdWQuZXNzZW50aWFsY29udGFjdHMudjEuR2V0Q29udGFjdFJlcXVl",
            "c3QaKi5nb29nbGUuY2xvdWQuZXNzZW50aWFsY29udGFjdHMudjEuQ29udGFj",
            "dCJ72kEEbmFtZYLT5JMCbhIgL3YxL3tuYW1lPXByb2plY3RzLyovY29udGFj",
            "dHMvKn1aIRIfL3YxL3tuYW1lPWZvbGRlcnMvKi9jb250YWN0cy8qfVonEiUv",
            "djEve25hbWU9b3JnYW5pemF0aW9ucy8qL2NvbnRhY3RzLyp9Et0BCg1EZWxl",
            "dGVDb250YWN0EjcuZ29vZ2xlLmNsb3VkLmVzc2VudGlhbGNvbnRhY3RzLnYx",
            "LkRlbGV0ZUNvbnRhY3RSZXF1ZXN0GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5",
            "InvaQQRuYW1lgtPkkwJuKiAvdjEve25hbWU9cHJvamVjdHMvKi9jb250YWN0",
            "cy8qfVohKh8vdjEve25hbWU9Zm9sZGVycy8qL2NvbnRhY3RzLyp9WicqJS92",
            "MS97bmFtZT1vcmdhbml6YXRpb25zLyovY29udGFjdHMvKn0SmAIKD0NvbXB1",
            "dGVDb250YWN0cxI5Lmdvb2dsZS5jbG91ZC5lc3NlbnRpYWxjb250YWN0cy52",
            "MS5Db21wdXRlQ29udGFjdHNSZXF1ZXN0GjouZ29vZ2xlLmNsb3VkLmVzc2Vu",
            "dGlhbGNvbnRhY3RzLnYxLkNvbXB1dGVDb250YWN0c1Jlc3BvbnNlIo0BgtPk",
            "kwKGARIoL3YxL3twYXJlbnQ9cHJvamVjdHMvKn0vY29udGFjdHM6Y29tcHV0",
            "ZVopEicvdjEve3BhcmVudD1mb2xkZXJzLyp9L2NvbnRhY3RzOmNvbXB1dGVa",
            "LxItL3YxL3twYXJlbnQ9b3JnYW5pemF0aW9ucy8qfS9jb250YWN0czpjb21w",
            "dXRlEpsCCg9TZW5kVGVzdE1lc3NhZ2USOS5nb29nbGUuY2xvdWQuZXNzZW50",
            "aWFsY29udGFjdHMudjEuU2VuZFRlc3RNZXNzYWdlUmVxdWVzdBoWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eSK0AYLT5JMCrQEiMi92MS97cmVzb3VyY2U9cHJv",
            "amVjdHMvKn0vY29udGFjdHM6c2VuZFRlc3RNZXNzYWdlOgEqWjYiMS92MS97",
            "cmVzb3VyY2U9Zm9sZGVycy8qfS9jb250YWN0czpzZW5kVGVzdE1lc3NhZ2U6",
            "ASpaPCI3L3YxL3tyZXNvdXJjZT1vcmdhbml6YXRpb25zLyp9L2NvbnRhY3Rz",
            "OnNlbmRUZXN0TWVzc2FnZToBKhpUykEgZXNzZW50aWFsY29udGFjdHMuZ29v",
            "Z2xlYXBpcy5jb23SQS5odHRwczovL3d3dy5nb29nbGVhcGlzLmNvbS9hdXRo",
            "L2Nsb3VkLXBsYXRmb3JtQu0BCiVjb20uZ29vZ2xlLmNsb3VkLmVzc2VudGlh",
            "bGNvbnRhY3RzLnYxUAFaU2Nsb3VkLmdvb2dsZS5jb20vZ28vZXNzZW50aWFs",
            "Y29udGFjdHMvYXBpdjEvZXNzZW50aWFsY29udGFjdHNwYjtlc3NlbnRpYWxj",
            "b250YWN0c3BiqgIhR29vZ2xlLkNsb3VkLkVzc2VudGlhbENvbnRhY3RzLlYx",
            "ygIhR29vZ2xlXENsb3VkXEVzc2VudGlhbENvbnRhY3RzXFYx6gIkR29vZ2xl",
            "OjpDbG91ZDo6RXNzZW50aWFsQ29udGFjdHM6OlYxYgZwcm90bzM="));
      // Turns the decoded bytes into a FileDescriptor. Reading each dependency's Descriptor
      // property here runs that class's own static constructor first, so the imported descriptors
      // exist before they are linked. The outer GeneratedClrTypeInfo passes null for file-level
      // enums and extensions, then lists one entry per message type. Each entry holds the C# type,
      // its parser and its property names, with null for oneofs, nested enums, extensions and
      // nested messages. The library pairs these entries with the message definitions in the bytes
      // by position. As a result, entries and property-name arrays must follow the schema's order;
      // for example, the four names for ComputeContactsRequest map in turn to its four fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Api.AnnotationsReflection.Descriptor, global::Google.Api.ClientReflection.Descriptor, global::Google.Api.FieldBehaviorReflection.Descriptor, global::Google.Api.ResourceReflection.Descriptor, global::Google.Cloud.EssentialContacts.V1.EnumsReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.FieldMaskReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.Contact), global::Google.Cloud.EssentialContacts.V1.Contact.Parser, new[]{ "Name", "Email", "NotificationCategorySubscriptions", "LanguageTag", "ValidationState", "ValidateTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.ListContactsRequest), global::Google.Cloud.EssentialContacts.V1.ListContactsRequest.Parser, new[]{ "Parent", "PageSize", "PageToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.ListContactsResponse), global::Google.Cloud.EssentialContacts.V1.ListContactsResponse.Parser, new[]{ "Contacts", "NextPageToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.GetContactRequest), global::Google.Cloud.EssentialContacts.V1.GetContactRequest.Parser, new[]{ "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.DeleteContactRequest), global::Google.Cloud.EssentialContacts.V1.DeleteContactRequest.Parser, new[]{ "Name" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.CreateContactRequest), global::Google.Cloud.EssentialContacts.V1.CreateContactRequest.Parser, new[]{ "Parent", "Contact" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.UpdateContactRequest), global::Google.Cloud.EssentialContacts.V1.UpdateContactRequest.Parser, new[]{ "Contact", "UpdateMask" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.ComputeContactsRequest), global::Google.Cloud.EssentialContacts.V1.ComputeContactsRequest.Parser, new[]{ "Parent", "NotificationCategories", "PageSize", "PageToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.ComputeContactsResponse), global::Google.Cloud.EssentialContacts.V1.ComputeContactsResponse.Parser, new[]{ "Contacts", "NextPageToken" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Google.Cloud.EssentialContacts.V1.SendTestMessageRequest), global::Google.Cloud.EssentialContacts.V1.SendTestMessageRequest.Parser, new[]{ "Contacts", "Resource", "NotificationCategory" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
