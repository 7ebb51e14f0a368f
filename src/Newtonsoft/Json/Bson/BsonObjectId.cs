using System;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Bson
{
  /// <summary>
  /// Represents a BSON Oid (object id).
  /// </summary>
  public class BsonObjectId
  {
    /// <summary>
    /// Gets or sets the value of the Oid.
    /// </summary>
    /// <value>The value of the Oid.</value>
    public byte[] Value { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BsonObjectId"/> class.
    /// </summary>
    /// <param name="value">The Oid value.</param>
    public BsonObjectId(byte[] value)
    {
      // A null array is rejected before the length check.
      ValidationUtils.ArgumentNotNull(value, "value");

      // The id must be exactly 12 bytes. The array is stored as given, so later changes to it show
      // up in Value.
      if (value.Length != 12)
        throw new Exception("An ObjectId must be 12 bytes");

      Value = value;
    }
  }
}
