/*
 * Defines the protobuf message classes for an essential-contacts API: a Contact record, requests
 * to list, get, create, update and delete contacts, a compute-contacts request and response, and a
 * send-test-message request. Each class follows one pattern. A static MessageParser builds empty
 * instances to parse into, and Descriptor fetches the class's entry by position from
 * ServiceReflection.Descriptor.MessageTypes. WriteTo, CalculateSize and the two MergeFrom
 * overloads encode, size and decode the proto3 wire format. Scalar fields are written only when
 * they differ from their default (empty string, zero, Unspecified). Request and response classes
 * embed Contact, reusing Contact.Parser for repeated contacts and Contact.MergeFrom for nested
 * merges.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace Google.Cloud.EssentialContacts.V1 {

  public sealed partial class Contact : pb::IMessage<Contact> {
    /// <summary>
    /// Shared parser for Contact. Its factory makes an empty Contact that the stream MergeFrom then
    /// fills. ListContactsResponse and ComputeContactsResponse hand this parser to their
    /// repeated-contact codecs.
    /// </summary>
    private static readonly pb::MessageParser<Contact> _parser = new pb::MessageParser<Contact>(() => new Contact());
    public static pb::MessageParser<Contact> Parser { get { return _parser; } }

    /// <summary>
    /// Looks up position 0 of ServiceReflection.Descriptor.MessageTypes. The index is the only link
    /// between this class and its descriptor entry.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[0]; }
    }

    /// <summary>
    /// Explicit interface implementation, so code holding an IMessage gets the same static
    /// descriptor.
    /// </summary>
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public Contact() {
    }

    /// <summary>
    /// Copy constructor behind Clone. Strings and the enum are immutable and are assigned directly.
    /// The repeated enum list and the Timestamp are cloned, so the copy can be edited without
    /// touching the source. A null ValidateTime stays null.
    /// </summary>
    public Contact(Contact other) : this() {
      name_ = other.name_;
      email_ = other.email_;
      notificationCategorySubscriptions_ = other.notificationCategorySubscriptions_.Clone();
      languageTag_ = other.languageTag_;
      validationState_ = other.validationState_;
      validateTime_ = other.validateTime_ != null ? other.validateTime_.Clone() : null;
    }

    public Contact Clone() {
      return new Contact(this);
    }

    private string name_ = "";
    public string Name {
      get { return name_; }
      // CheckNotNull throws ArgumentNullException on null, so an unset name is the empty string.
      // That lets WriteTo, CalculateSize and MergeFrom read Name.Length with no null test.
      set { name_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    private string email_ = "";
    public string Email {
      get { return email_; }
      set { email_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Codec for field 3 with tag 26, that is (3 &lt;&lt; 3) | 2, the length-delimited form.
    /// WriteTo therefore emits the list packed: one tag, one length, then each value as a varint.
    /// </summary>
    private static readonly pb::FieldCodec<global::Google.Cloud.EssentialContacts.V1.NotificationCategory> _repeated_notificationCategorySubscriptions_codec
        = pb::FieldCodec.ForEnum(26, x => (int) x, x => (global::Google.Cloud.EssentialContacts.V1.NotificationCategory) x);
    /// <summary>
    /// Readonly with no setter, so callers edit the list in place. MergeFrom appends to it and
    /// Clone copies it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.NotificationCategory> notificationCategorySubscriptions_ = new pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.NotificationCategory>();
    public pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.NotificationCategory> NotificationCategorySubscriptions {
      get { return notificationCategorySubscriptions_; }
    }

    private string languageTag_ = "";
    public string LanguageTag {
      get { return languageTag_; }
      set { languageTag_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Defaults to Unspecified, the value that WriteTo, CalculateSize and MergeFrom treat as
    /// absent.
    /// </summary>
    private global::Google.Cloud.EssentialContacts.V1.ValidationState validationState_ = global::Google.Cloud.EssentialContacts.V1.ValidationState.Unspecified;
    public global::Google.Cloud.EssentialContacts.V1.ValidationState ValidationState {
      get { return validationState_; }
      set { validationState_ = value; }
    }

    /// <summary>
    /// Null means the timestamp is absent. WriteTo, CalculateSize, Equals and GetHashCode all test
    /// for null rather than for an empty Timestamp.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp validateTime_;
    public global::Google.Protobuf.WellKnownTypes.Timestamp ValidateTime {
      get { return validateTime_; }
      set { validateTime_ = value; }
    }

    /// <summary>
    /// Compares every field by value. Strings compare ordinally and the enum list element by
    /// element in order. ValidateTime goes through object.Equals, so two nulls match and null never
    /// equals a present Timestamp. Returns false for null and true at once for the same reference.
    /// </summary>
    public bool Equals(Contact other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      if (Email != other.Email) return false;
      if(!notificationCategorySubscriptions_.Equals(other.notificationCategorySubscriptions_)) return false;
      if (LanguageTag != other.LanguageTag) return false;
      if (ValidationState != other.ValidationState) return false;
      if (!object.Equals(ValidateTime, other.ValidateTime)) return false;
      return true;
    }

    /// <summary>
    /// A non-Contact argument becomes null through the as cast and so compares unequal.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as Contact);
    }

    /// <summary>
    /// Starts at 1 and XORs in each field's hash, skipping ValidateTime when it is null. Objects
    /// that Equals calls equal therefore get the same hash.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= Name.GetHashCode();
      hash ^= Email.GetHashCode();
      hash ^= notificationCategorySubscriptions_.GetHashCode();
      hash ^= LanguageTag.GetHashCode();
      hash ^= ValidationState.GetHashCode();
      if (ValidateTime != null) hash ^= ValidateTime.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Writes fields in field-number order and skips each one at its default, so an all-default
    /// Contact writes zero bytes. Each tag is (field &lt;&lt; 3) | wire type: 10 is field 1
    /// length-delimited, 18 field 2, 34 field 4, 64 field 8 varint and 74 field 9 length-delimited.
    /// The bytes written must total CalculateSize, which tests the same conditions.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
      if (Email.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Email);
      }
      // Writes nothing for an empty list; otherwise one packed block for field 3 with the codec's
      // tag.
      notificationCategorySubscriptions_.WriteTo(output, _repeated_notificationCategorySubscriptions_codec);
      if (LanguageTag.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(LanguageTag);
      }
      if (ValidationState != global::Google.Cloud.EssentialContacts.V1.ValidationState.Unspecified) {
        output.WriteRawTag(64);
        output.WriteEnum((int) ValidationState);
      }
      if (validateTime_ != null) {
        output.WriteRawTag(74);
        // WriteMessage puts the Timestamp's length prefix before its bytes.
        output.WriteMessage(ValidateTime);
      }
    }

    /// <summary>
    /// Mirrors WriteTo condition for condition. Each single-field term is 1 tag byte plus the
    /// payload, since every tag here is below 128 and fits in one varint byte. Example: Name "ab"
    /// adds 1 + (1 length byte + 2 UTF-8 bytes) = 4, and a ValidationState of 1 adds 1 + 1 = 2.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (Email.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Email);
      }
      // Adds zero for an empty list; otherwise the tag, the length prefix and the varints of the
      // packed values.
      size += notificationCategorySubscriptions_.CalculateSize(_repeated_notificationCategorySubscriptions_codec);
      if (LanguageTag.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LanguageTag);
      }
      if (ValidationState != global::Google.Cloud.EssentialContacts.V1.ValidationState.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ValidationState);
      }
      if (validateTime_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ValidateTime);
      }
      return size;
    }

    /// <summary>
    /// Merges by proto3 rules. A non-empty string or a non-Unspecified enum in other replaces the
    /// current value; empty or Unspecified ones leave it. The enum list is appended, and a present
    /// ValidateTime is merged into this one. Example: this has Email "x"; other has Email "" and
    /// LanguageTag "y"; the result keeps Email "x" and takes LanguageTag "y". A null other changes
    /// nothing.
    /// </summary>
    public void MergeFrom(Contact other) {
      if (other == null) {
        return;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.Email.Length != 0) {
        Email = other.Email;
      }
      // Appends rather than replaces: [A] merged with [A, B] gives [A, A, B], so duplicates are
      // kept.
      notificationCategorySubscriptions_.Add(other.notificationCategorySubscriptions_);
      if (other.LanguageTag.Length != 0) {
        LanguageTag = other.LanguageTag;
      }
      if (other.ValidationState != global::Google.Cloud.EssentialContacts.V1.ValidationState.Unspecified) {
        ValidationState = other.ValidationState;
      }
      if (other.validateTime_ != null) {
        // Creates an empty Timestamp first so there is a target to merge into. An existing one is
        // merged into, not replaced.
        if (validateTime_ == null) {
          ValidateTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        ValidateTime.MergeFrom(other.ValidateTime);
      }
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0 at the end of input. It switches on the whole tag, so a
    /// known field arriving with an unexpected wire type falls to default. A field may repeat: a
    /// later string or enum overwrites, list entries accumulate, and each timestamp occurrence
    /// merges into the same object.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unknown tags are read past, and this method does not keep their bytes.
            input.SkipLastField();
            break;
          case 10: {
            Name = input.ReadString();
            break;
          }
          case 18: {
            Email = input.ReadString();
            break;
          }
          // Tag 26 is the packed form of field 3 and 24 the single varint form ((3 << 3) | 0).
          // AddEntriesFrom takes both, so either encoding lands in the same list.
          case 26:
          case 24: {
            notificationCategorySubscriptions_.AddEntriesFrom(input, _repeated_notificationCategorySubscriptions_codec);
            break;
          }
          case 34: {
            LanguageTag = input.ReadString();
            break;
          }
          case 64: {
            // Stores the varint straight into the backing field. A number with no matching enum
            // member is still kept as the cast value.
            validationState_ = (global::Google.Cloud.EssentialContacts.V1.ValidationState) input.ReadEnum();
            break;
          }
          case 74: {
            // Reuses an existing Timestamp, so repeated occurrences of field 9 merge instead of
            // replacing each other.
            if (validateTime_ == null) {
              ValidateTime = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(ValidateTime);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ListContactsRequest : pb::IMessage<ListContactsRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<ListContactsRequest> _parser = new pb::MessageParser<ListContactsRequest>(() => new ListContactsRequest());
    public static pb::MessageParser<ListContactsRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 1 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[1]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ListContactsRequest() {
    }

    /// <summary>
    /// All three fields are immutable values, so the copy is a plain field-by-field assignment.
    /// </summary>
    public ListContactsRequest(ListContactsRequest other) : this() {
      parent_ = other.parent_;
      pageSize_ = other.pageSize_;
      pageToken_ = other.pageToken_;
    }

    public ListContactsRequest Clone() {
      return new ListContactsRequest(this);
    }

    private string parent_ = "";
    public string Parent {
      get { return parent_; }
      set { parent_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Zero is both the default and the value WriteTo omits. Nothing here checks the range, so
    /// negative sizes are accepted and encoded.
    /// </summary>
    private int pageSize_ = 0;
    public int PageSize {
      get { return pageSize_; }
      set { pageSize_ = value; }
    }

    private string pageToken_ = "";
    public string PageToken {
      get { return pageToken_; }
      set { pageToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Value equality on Parent, PageSize and PageToken; a null argument gives false.
    /// </summary>
    public bool Equals(ListContactsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Parent != other.Parent) return false;
      if (PageSize != other.PageSize) return false;
      if (PageToken != other.PageToken) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as ListContactsRequest);
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= Parent.GetHashCode();
      hash ^= PageSize.GetHashCode();
      hash ^= PageToken.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Field 1 uses tag 10, field 2 tag 16 ((2 &lt;&lt; 3) | 0, varint) and field 3 tag 26. An
    /// all-default request encodes to no bytes.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Parent.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Parent);
      }
      if (PageSize != 0) {
        output.WriteRawTag(16);
        // WriteInt32 sign-extends negatives, so a negative PageSize takes ten varint bytes.
        output.WriteInt32(PageSize);
      }
      if (PageToken.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(PageToken);
      }
    }

    /// <summary>
    /// Example: Parent "p", PageSize 150 and no token give (1 + 1 + 1) + (1 + 2) = 6 bytes, since
    /// 150 needs two varint bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (Parent.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Parent);
      }
      if (PageSize != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PageSize);
      }
      if (PageToken.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PageToken);
      }
      return size;
    }

    /// <summary>
    /// Non-default values in other overwrite. A PageSize of 0 or an empty string never clears a
    /// value already set.
    /// </summary>
    public void MergeFrom(ListContactsRequest other) {
      if (other == null) {
        return;
      }
      if (other.Parent.Length != 0) {
        Parent = other.Parent;
      }
      if (other.PageSize != 0) {
        PageSize = other.PageSize;
      }
      if (other.PageToken.Length != 0) {
        PageToken = other.PageToken;
      }
    }

    /// <summary>
    /// Each occurrence overwrites, so when a scalar tag repeats the last value wins.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            Parent = input.ReadString();
            break;
          }
          case 16: {
            PageSize = input.ReadInt32();
            break;
          }
          case 26: {
            PageToken = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class ListContactsResponse : pb::IMessage<ListContactsResponse> {
    /// <summary>
    /// Parser whose factory yields an empty response for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<ListContactsResponse> _parser = new pb::MessageParser<ListContactsResponse>(() => new ListContactsResponse());
    public static pb::MessageParser<ListContactsResponse> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 2 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[2]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ListContactsResponse() {
    }

    /// <summary>
    /// Clones the contact list, which clones each Contact, so edits to the copy's contacts leave
    /// the source unchanged.
    /// </summary>
    public ListContactsResponse(ListContactsResponse other) : this() {
      contacts_ = other.contacts_.Clone();
      nextPageToken_ = other.nextPageToken_;
    }

    public ListContactsResponse Clone() {
      return new ListContactsResponse(this);
    }

    /// <summary>
    /// Codec for field 1 (tag 10). It writes each Contact as its own length-delimited entry and
    /// reads entries with Contact.Parser; message lists are never packed.
    /// </summary>
    private static readonly pb::FieldCodec<global::Google.Cloud.EssentialContacts.V1.Contact> _repeated_contacts_codec
        = pb::FieldCodec.ForMessage(10, global::Google.Cloud.EssentialContacts.V1.Contact.Parser);
    private readonly pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.Contact> contacts_ = new pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.Contact>();
    public pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.Contact> Contacts {
      get { return contacts_; }
    }

    private string nextPageToken_ = "";
    public string NextPageToken {
      get { return nextPageToken_; }
      set { nextPageToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Equal when both contact lists match in order, element by element through Contact.Equals, and
    /// the page tokens match.
    /// </summary>
    public bool Equals(ListContactsResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!contacts_.Equals(other.contacts_)) return false;
      if (NextPageToken != other.NextPageToken) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as ListContactsResponse);
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= contacts_.GetHashCode();
      hash ^= NextPageToken.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Each Contact goes out with its own tag 10 and length prefix, then the token as field 2 if it
    /// is non-empty.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      contacts_.WriteTo(output, _repeated_contacts_codec);
      if (NextPageToken.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(NextPageToken);
      }
    }

    /// <summary>
    /// Each contact adds 1 tag byte, its length varint and its own CalculateSize; then the token
    /// term is added.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      size += contacts_.CalculateSize(_repeated_contacts_codec);
      if (NextPageToken.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(NextPageToken);
      }
      return size;
    }

    /// <summary>
    /// Appends other's contacts after the current ones. Other's token is taken only when non-empty,
    /// so an existing token survives a merge with an empty one.
    /// </summary>
    public void MergeFrom(ListContactsResponse other) {
      if (other == null) {
        return;
      }
      contacts_.Add(other.contacts_);
      if (other.NextPageToken.Length != 0) {
        NextPageToken = other.NextPageToken;
      }
    }

    /// <summary>
    /// Each tag-10 occurrence parses one Contact and appends it, so the list keeps wire order.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            contacts_.AddEntriesFrom(input, _repeated_contacts_codec);
            break;
          }
          case 18: {
            NextPageToken = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class GetContactRequest : pb::IMessage<GetContactRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<GetContactRequest> _parser = new pb::MessageParser<GetContactRequest>(() => new GetContactRequest());
    public static pb::MessageParser<GetContactRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 3 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[3]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public GetContactRequest() {
    }

    /// <summary>
    /// Only one immutable string to copy.
    /// </summary>
    public GetContactRequest(GetContactRequest other) : this() {
      name_ = other.name_;
    }

    public GetContactRequest Clone() {
      return new GetContactRequest(this);
    }

    /// <summary>
    /// The empty string stands for an unset name and is not written.
    /// </summary>
    private string name_ = "";
    public string Name {
      get { return name_; }
      set { name_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    public bool Equals(GetContactRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as GetContactRequest);
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= Name.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Encodes only field 1, so an empty Name gives an empty message.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
    }

    /// <summary>
    /// Example: a 30-character ASCII name costs 1 + 1 + 30 = 32 bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      return size;
    }

    /// <summary>
    /// An empty Name in other leaves this one's name unchanged.
    /// </summary>
    public void MergeFrom(GetContactRequest other) {
      if (other == null) {
        return;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
    }

    /// <summary>
    /// A repeated tag 10 overwrites, so the last name on the wire wins; other tags are skipped.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            Name = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class DeleteContactRequest : pb::IMessage<DeleteContactRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<DeleteContactRequest> _parser = new pb::MessageParser<DeleteContactRequest>(() => new DeleteContactRequest());
    public static pb::MessageParser<DeleteContactRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 4 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[4]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public DeleteContactRequest() {
    }

    /// <summary>
    /// Only one immutable string to copy.
    /// </summary>
    public DeleteContactRequest(DeleteContactRequest other) : this() {
      name_ = other.name_;
    }

    public DeleteContactRequest Clone() {
      return new DeleteContactRequest(this);
    }

    private string name_ = "";
    public string Name {
      get { return name_; }
      set { name_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Equal only when the names match ordinally; null gives false.
    /// </summary>
    public bool Equals(DeleteContactRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as DeleteContactRequest);
    }

    public override int GetHashCode() {
      int hash = 1;
      hash ^= Name.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Same single-field layout as GetContactRequest: tag 10 followed by the length-prefixed name.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Name.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Name);
      }
    }

    /// <summary>
    /// Lengths of 128 or more need a second varint byte: a 200-character ASCII name costs 1 + 2 +
    /// 200 = 203 bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      return size;
    }

    /// <summary>
    /// Takes other's name only when it is non-empty.
    /// </summary>
    public void MergeFrom(DeleteContactRequest other) {
      if (other == null) {
        return;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
    }

    /// <summary>
    /// The last tag-10 value wins; other tags are skipped.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            Name = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class CreateContactRequest : pb::IMessage<CreateContactRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<CreateContactRequest> _parser = new pb::MessageParser<CreateContactRequest>(() => new CreateContactRequest());
    public static pb::MessageParser<CreateContactRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 5 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[5]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public CreateContactRequest() {
    }

    /// <summary>
    /// Deep-copies the nested Contact through its Clone; a null contact stays null.
    /// </summary>
    public CreateContactRequest(CreateContactRequest other) : this() {
      parent_ = other.parent_;
      contact_ = other.contact_ != null ? other.contact_.Clone() : null;
    }

    public CreateContactRequest Clone() {
      return new CreateContactRequest(this);
    }

    private string parent_ = "";
    public string Parent {
      get { return parent_; }
      set { parent_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Null means no contact was supplied. The setter stores the reference, so a Contact assigned
    /// here is shared with the caller.
    /// </summary>
    private global::Google.Cloud.EssentialContacts.V1.Contact contact_;
    public global::Google.Cloud.EssentialContacts.V1.Contact Contact {
      get { return contact_; }
      set { contact_ = value; }
    }

    /// <summary>
    /// Contact is compared through object.Equals, which reaches Contact.Equals when both are
    /// present and matches two nulls.
    /// </summary>
    public bool Equals(CreateContactRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Parent != other.Parent) return false;
      if (!object.Equals(Contact, other.Contact)) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as CreateContactRequest);
    }

    /// <summary>
    /// Skips Contact when it is null, so a request with no contact hashes on Parent alone.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= Parent.GetHashCode();
      if (Contact != null) hash ^= Contact.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Parent goes out at tag 10 and Contact at tag 18 (field 2, length-delimited) with its size
    /// prefix. A Contact that is present but empty still writes tag 18 and a zero length.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Parent.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Parent);
      }
      if (contact_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Contact);
      }
    }

    /// <summary>
    /// An empty, non-null Contact counts 1 + 1 = 2 bytes: the tag and a zero length.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (Parent.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Parent);
      }
      if (contact_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Contact);
      }
      return size;
    }

    /// <summary>
    /// Merges the nested Contact field by field with Contact.MergeFrom rather than replacing it,
    /// creating one first when absent.
    /// </summary>
    public void MergeFrom(CreateContactRequest other) {
      if (other == null) {
        return;
      }
      if (other.Parent.Length != 0) {
        Parent = other.Parent;
      }
      if (other.contact_ != null) {
        if (contact_ == null) {
          Contact = new global::Google.Cloud.EssentialContacts.V1.Contact();
        }
        Contact.MergeFrom(other.Contact);
      }
    }

    /// <summary>
    /// Tag 10 overwrites Parent; tag 18 merges into the nested Contact.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            Parent = input.ReadString();
            break;
          }
          case 18: {
            // Reuses an existing Contact, so several tag-18 occurrences combine into one.
            if (contact_ == null) {
              Contact = new global::Google.Cloud.EssentialContacts.V1.Contact();
            }
            input.ReadMessage(Contact);
            break;
          }
        }
      }
    }

  }

  public sealed partial class UpdateContactRequest : pb::IMessage<UpdateContactRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<UpdateContactRequest> _parser = new pb::MessageParser<UpdateContactRequest>(() => new UpdateContactRequest());
    public static pb::MessageParser<UpdateContactRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 6 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[6]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public UpdateContactRequest() {
    }

    /// <summary>
    /// Both nested messages are cloned when present, so the copy shares neither the Contact nor the
    /// FieldMask with the source.
    /// </summary>
    public UpdateContactRequest(UpdateContactRequest other) : this() {
      contact_ = other.contact_ != null ? other.contact_.Clone() : null;
      updateMask_ = other.updateMask_ != null ? other.updateMask_.Clone() : null;
    }

    public UpdateContactRequest Clone() {
      return new UpdateContactRequest(this);
    }

    /// <summary>
    /// Sent as field 2; this message uses no field 1.
    /// </summary>
    private global::Google.Cloud.EssentialContacts.V1.Contact contact_;
    public global::Google.Cloud.EssentialContacts.V1.Contact Contact {
      get { return contact_; }
      set { contact_ = value; }
    }

    /// <summary>
    /// FieldMask from the protobuf well-known types; null means no mask was sent.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.FieldMask updateMask_;
    public global::Google.Protobuf.WellKnownTypes.FieldMask UpdateMask {
      get { return updateMask_; }
      set { updateMask_ = value; }
    }

    /// <summary>
    /// Both nested messages compare by value through object.Equals; two nulls match.
    /// </summary>
    public bool Equals(UpdateContactRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(Contact, other.Contact)) return false;
      if (!object.Equals(UpdateMask, other.UpdateMask)) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as UpdateContactRequest);
    }

    /// <summary>
    /// Each nested message adds to the hash only when non-null, so an empty request hashes to 1.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      if (Contact != null) hash ^= Contact.GetHashCode();
      if (UpdateMask != null) hash ^= UpdateMask.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Tag 18 carries the contact and 26 (field 3) the mask, each written only when non-null.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (contact_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Contact);
      }
      if (updateMask_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(UpdateMask);
      }
    }

    /// <summary>
    /// Each present message costs 1 tag byte plus its length-prefixed size.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      if (contact_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Contact);
      }
      if (updateMask_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UpdateMask);
      }
      return size;
    }

    /// <summary>
    /// Each nested message present in other is merged into this one's. The mask's paths list
    /// appends, and Contact fields follow Contact.MergeFrom rules.
    /// </summary>
    public void MergeFrom(UpdateContactRequest other) {
      if (other == null) {
        return;
      }
      if (other.contact_ != null) {
        if (contact_ == null) {
          Contact = new global::Google.Cloud.EssentialContacts.V1.Contact();
        }
        Contact.MergeFrom(other.Contact);
      }
      if (other.updateMask_ != null) {
        if (updateMask_ == null) {
          UpdateMask = new global::Google.Protobuf.WellKnownTypes.FieldMask();
        }
        UpdateMask.MergeFrom(other.UpdateMask);
      }
    }

    /// <summary>
    /// A message read for a tag merges into any existing instance, so split occurrences combine.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 18: {
            if (contact_ == null) {
              Contact = new global::Google.Cloud.EssentialContacts.V1.Contact();
            }
            input.ReadMessage(Contact);
            break;
          }
          case 26: {
            if (updateMask_ == null) {
              UpdateMask = new global::Google.Protobuf.WellKnownTypes.FieldMask();
            }
            input.ReadMessage(UpdateMask);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ComputeContactsRequest : pb::IMessage<ComputeContactsRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<ComputeContactsRequest> _parser = new pb::MessageParser<ComputeContactsRequest>(() => new ComputeContactsRequest());
    public static pb::MessageParser<ComputeContactsRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 7 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[7]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ComputeContactsRequest() {
    }

    /// <summary>
    /// Clones the category list; the other fields are immutable values.
    /// </summary>
    public ComputeContactsRequest(ComputeContactsRequest other) : this() {
      parent_ = other.parent_;
      notificationCategories_ = other.notificationCategories_.Clone();
      pageSize_ = other.pageSize_;
      pageToken_ = other.pageToken_;
    }

    public ComputeContactsRequest Clone() {
      return new ComputeContactsRequest(this);
    }

    private string parent_ = "";
    public string Parent {
      get { return parent_; }
      set { parent_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Codec for field 6: tag 50 is (6 &lt;&lt; 3) | 2, the packed form.
    /// </summary>
    private static readonly pb::FieldCodec<global::Google.Cloud.EssentialContacts.V1.NotificationCategory> _repeated_notificationCategories_codec
        = pb::FieldCodec.ForEnum(50, x => (int) x, x => (global::Google.Cloud.EssentialContacts.V1.NotificationCategory) x);
    /// <summary>
    /// Readonly list edited in place; MergeFrom appends to it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.NotificationCategory> notificationCategories_ = new pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.NotificationCategory>();
    public pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.NotificationCategory> NotificationCategories {
      get { return notificationCategories_; }
    }

    /// <summary>
    /// Zero is the default and is omitted on write; no range check is done here.
    /// </summary>
    private int pageSize_ = 0;
    public int PageSize {
      get { return pageSize_; }
      set { pageSize_ = value; }
    }

    private string pageToken_ = "";
    public string PageToken {
      get { return pageToken_; }
      set { pageToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Compares the categories in order, so the same set in a different order is unequal.
    /// </summary>
    public bool Equals(ComputeContactsRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Parent != other.Parent) return false;
      if(!notificationCategories_.Equals(other.notificationCategories_)) return false;
      if (PageSize != other.PageSize) return false;
      if (PageToken != other.PageToken) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as ComputeContactsRequest);
    }

    /// <summary>
    /// XORs every field's hash into a start of 1.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= Parent.GetHashCode();
      hash ^= notificationCategories_.GetHashCode();
      hash ^= PageSize.GetHashCode();
      hash ^= PageToken.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Writes fields 1, 3 and 4, then the packed categories of field 6, so the output follows
    /// field-number order. Tag 24 is field 3 as a varint and tag 34 is field 4 length-delimited.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      if (Parent.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(Parent);
      }
      if (PageSize != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(PageSize);
      }
      if (PageToken.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(PageToken);
      }
      notificationCategories_.WriteTo(output, _repeated_notificationCategories_codec);
    }

    public int CalculateSize() {
      int size = 0;
      if (Parent.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Parent);
      }
      // The terms are summed in a different order than WriteTo writes them, which does not change
      // the total; each field has the same condition.
      size += notificationCategories_.CalculateSize(_repeated_notificationCategories_codec);
      if (PageSize != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PageSize);
      }
      if (PageToken.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PageToken);
      }
      return size;
    }

    /// <summary>
    /// Categories accumulate: [A] merged with [B] gives [A, B]. The scalars follow the rule that
    /// non-default values overwrite.
    /// </summary>
    public void MergeFrom(ComputeContactsRequest other) {
      if (other == null) {
        return;
      }
      if (other.Parent.Length != 0) {
        Parent = other.Parent;
      }
      notificationCategories_.Add(other.notificationCategories_);
      if (other.PageSize != 0) {
        PageSize = other.PageSize;
      }
      if (other.PageToken.Length != 0) {
        PageToken = other.PageToken;
      }
    }

    /// <summary>
    /// Scalars overwrite on each occurrence; category entries append.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            Parent = input.ReadString();
            break;
          }
          case 24: {
            PageSize = input.ReadInt32();
            break;
          }
          case 34: {
            PageToken = input.ReadString();
            break;
          }
          // 50 is packed and 48 is a single unpacked varint for field 6; both append to the same
          // list.
          case 50:
          case 48: {
            notificationCategories_.AddEntriesFrom(input, _repeated_notificationCategories_codec);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ComputeContactsResponse : pb::IMessage<ComputeContactsResponse> {
    /// <summary>
    /// Parser whose factory yields an empty response for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<ComputeContactsResponse> _parser = new pb::MessageParser<ComputeContactsResponse>(() => new ComputeContactsResponse());
    public static pb::MessageParser<ComputeContactsResponse> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 8 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[8]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public ComputeContactsResponse() {
    }

    /// <summary>
    /// Clones the contact list and each Contact in it, and copies the token string.
    /// </summary>
    public ComputeContactsResponse(ComputeContactsResponse other) : this() {
      contacts_ = other.contacts_.Clone();
      nextPageToken_ = other.nextPageToken_;
    }

    public ComputeContactsResponse Clone() {
      return new ComputeContactsResponse(this);
    }

    /// <summary>
    /// Same layout as ListContactsResponse: field 1 holds repeated Contacts parsed with
    /// Contact.Parser, and field 2 holds the next token.
    /// </summary>
    private static readonly pb::FieldCodec<global::Google.Cloud.EssentialContacts.V1.Contact> _repeated_contacts_codec
        = pb::FieldCodec.ForMessage(10, global::Google.Cloud.EssentialContacts.V1.Contact.Parser);
    private readonly pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.Contact> contacts_ = new pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.Contact>();
    public pbc::RepeatedField<global::Google.Cloud.EssentialContacts.V1.Contact> Contacts {
      get { return contacts_; }
    }

    private string nextPageToken_ = "";
    public string NextPageToken {
      get { return nextPageToken_; }
      set { nextPageToken_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Equal when the contact lists match in order and the tokens match.
    /// </summary>
    public bool Equals(ComputeContactsResponse other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!contacts_.Equals(other.contacts_)) return false;
      if (NextPageToken != other.NextPageToken) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as ComputeContactsResponse);
    }

    /// <summary>
    /// Combines the list's hash with the token's hash by XOR.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= contacts_.GetHashCode();
      hash ^= NextPageToken.GetHashCode();
      return hash;
    }

    /// <summary>
    /// One tag-10 entry per contact, then the token at tag 18 if non-empty.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      contacts_.WriteTo(output, _repeated_contacts_codec);
      if (NextPageToken.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(NextPageToken);
      }
    }

    /// <summary>
    /// Per contact: tag byte, length varint and the contact's size; then the token term.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      size += contacts_.CalculateSize(_repeated_contacts_codec);
      if (NextPageToken.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(NextPageToken);
      }
      return size;
    }

    /// <summary>
    /// Appends contacts; a non-empty token in other replaces the current one.
    /// </summary>
    public void MergeFrom(ComputeContactsResponse other) {
      if (other == null) {
        return;
      }
      contacts_.Add(other.contacts_);
      if (other.NextPageToken.Length != 0) {
        NextPageToken = other.NextPageToken;
      }
    }

    /// <summary>
    /// Each tag 10 appends one parsed Contact; tag 18 overwrites the token.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            contacts_.AddEntriesFrom(input, _repeated_contacts_codec);
            break;
          }
          case 18: {
            NextPageToken = input.ReadString();
            break;
          }
        }
      }
    }

  }

  public sealed partial class SendTestMessageRequest : pb::IMessage<SendTestMessageRequest> {
    /// <summary>
    /// Parser whose factory yields an empty request for stream parsing.
    /// </summary>
    private static readonly pb::MessageParser<SendTestMessageRequest> _parser = new pb::MessageParser<SendTestMessageRequest>(() => new SendTestMessageRequest());
    public static pb::MessageParser<SendTestMessageRequest> Parser { get { return _parser; } }

    /// <summary>
    /// Descriptor at position 9 of the ServiceReflection message list.
    /// </summary>
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Google.Cloud.EssentialContacts.V1.ServiceReflection.Descriptor.MessageTypes[9]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public SendTestMessageRequest() {
    }

    /// <summary>
    /// Strings are immutable, so cloning the string list and assigning the rest gives a copy that
    /// shares nothing mutable.
    /// </summary>
    public SendTestMessageRequest(SendTestMessageRequest other) : this() {
      contacts_ = other.contacts_.Clone();
      resource_ = other.resource_;
      notificationCategory_ = other.notificationCategory_;
    }

    public SendTestMessageRequest Clone() {
      return new SendTestMessageRequest(this);
    }

    /// <summary>
    /// String codec for field 1 (tag 10). Each string is written with its own tag and length, since
    /// strings are not packable.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_contacts_codec
        = pb::FieldCodec.ForString(10);
    /// <summary>
    /// Holds plain strings, not Contact messages.
    /// </summary>
    private readonly pbc::RepeatedField<string> contacts_ = new pbc::RepeatedField<string>();
    public pbc::RepeatedField<string> Contacts {
      get { return contacts_; }
    }

    private string resource_ = "";
    public string Resource {
      get { return resource_; }
      set { resource_ = pb::ProtoPreconditions.CheckNotNull(value, "value"); }
    }

    /// <summary>
    /// Unspecified is the default and is omitted on write.
    /// </summary>
    private global::Google.Cloud.EssentialContacts.V1.NotificationCategory notificationCategory_ = global::Google.Cloud.EssentialContacts.V1.NotificationCategory.Unspecified;
    public global::Google.Cloud.EssentialContacts.V1.NotificationCategory NotificationCategory {
      get { return notificationCategory_; }
      set { notificationCategory_ = value; }
    }

    /// <summary>
    /// Compares the string list in order, then Resource and NotificationCategory.
    /// </summary>
    public bool Equals(SendTestMessageRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!contacts_.Equals(other.contacts_)) return false;
      if (Resource != other.Resource) return false;
      if (NotificationCategory != other.NotificationCategory) return false;
      return true;
    }

    public override bool Equals(object other) {
      return Equals(other as SendTestMessageRequest);
    }

    /// <summary>
    /// XORs the list, Resource and category hashes into a start of 1.
    /// </summary>
    public override int GetHashCode() {
      int hash = 1;
      hash ^= contacts_.GetHashCode();
      hash ^= Resource.GetHashCode();
      hash ^= NotificationCategory.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Example: contacts ["a", "b"] write tag 10, length 1, 'a', then tag 10, length 1, 'b'.
    /// Resource follows at tag 18, then NotificationCategory at tag 24 as a varint when it is not
    /// Unspecified.
    /// </summary>
    public void WriteTo(pb::CodedOutputStream output) {
      contacts_.WriteTo(output, _repeated_contacts_codec);
      if (Resource.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(Resource);
      }
      if (NotificationCategory != global::Google.Cloud.EssentialContacts.V1.NotificationCategory.Unspecified) {
        output.WriteRawTag(24);
        output.WriteEnum((int) NotificationCategory);
      }
    }

    /// <summary>
    /// For that example the list adds 2 × (1 + 1 + 1) = 6 bytes.
    /// </summary>
    public int CalculateSize() {
      int size = 0;
      size += contacts_.CalculateSize(_repeated_contacts_codec);
      if (Resource.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Resource);
      }
      if (NotificationCategory != global::Google.Cloud.EssentialContacts.V1.NotificationCategory.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NotificationCategory);
      }
      return size;
    }

    /// <summary>
    /// Appends other's strings; Resource and NotificationCategory overwrite only when other's
    /// values are non-default.
    /// </summary>
    public void MergeFrom(SendTestMessageRequest other) {
      if (other == null) {
        return;
      }
      contacts_.Add(other.contacts_);
      if (other.Resource.Length != 0) {
        Resource = other.Resource;
      }
      if (other.NotificationCategory != global::Google.Cloud.EssentialContacts.V1.NotificationCategory.Unspecified) {
        NotificationCategory = other.NotificationCategory;
      }
    }

    /// <summary>
    /// Each tag 10 appends one string. Tag 24 stores the varint as the enum directly, keeping
    /// numbers with no matching member.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            input.SkipLastField();
            break;
          case 10: {
            contacts_.AddEntriesFrom(input, _repeated_contacts_codec);
            break;
          }
          case 18: {
            Resource = input.ReadString();
            break;
          }
          case 24: {
            notificationCategory_ = (global::Google.Cloud.EssentialContacts.V1.NotificationCategory) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
