/*
 * Carries one FPS and memory sample as a Thrift struct and converts it to and from a Thrift
 * protocol stream. Fields 1 to 8 are plain auto-properties. Write always sends them, and Read
 * throws if any of them is missing. Fields 9 to 17 are optional: each has a backing field and a
 * flag in __isset that its setter turns on. Write and ToString include only flagged values and
 * also skip null strings. Read fills these properties through the same setters, so reading an
 * optional field also flags it for the next Write.
 */
namespace PELSALIA.AoK {
  using System;
  using System.Text;
  using Thrift;
  using Thrift.Protocol;

  [Serializable]
  public class FPSAndMemoryUsage : TBase
  {
    /// <summary>
    /// Backing fields for optional fields 9 to 17. Assign them through their properties, because
    /// writing a backing field directly leaves its __isset flag unchanged and Write then ignores
    /// whether the value changed.
    /// </summary>
    private int _networkId;
    private int _instanceId;
    private string _fps_max;
    private string _fps_min;
    private string _fps_avg;
    private int _memory_max;
    private int _memory_min;
    private int _memory_avg;
    private string _critical_frame_times_ratio;

    /// <summary>
    /// Required field 1. The parameterless constructor presets it to 131, and Read overwrites it
    /// with the value from the stream.
    /// </summary>
    public int EventId { get; set; }

    public int GameId { get; set; }

    public int ZoneId { get; set; }

    public string PlayerId { get; set; }

    public int Timestamp { get; set; }

    public string Client_trigger_name { get; set; }

    /// <summary>
    /// Fps and Memory_usage (fields 7 and 8) start at 0 from the parameterless constructor. The
    /// other required properties keep their type defaults, which is null for the two strings.
    /// </summary>
    public int Fps { get; set; }

    public int Memory_usage { get; set; }

    public int NetworkId
    {
      get
      {
        return _networkId;
      }
      set
      {
        // Setting the property marks field 9 as present, so Write sends it even when the value is
        // 0. Every optional setter below works the same way.
        __isset.networkId = true;
        this._networkId = value;
      }
    }

    public int InstanceId
    {
      get
      {
        return _instanceId;
      }
      set
      {
        __isset.instanceId = true;
        this._instanceId = value;
      }
    }

    public string Fps_max
    {
      get
      {
        return _fps_max;
      }
      set
      {
        // A string setter sets the flag even when given null, but Write and ToString also test for
        // null, so assigning null drops the field from their output.
        __isset.fps_max = true;
        this._fps_max = value;
      }
    }

    public string Fps_min
    {
      get
      {
        return _fps_min;
      }
      set
      {
        __isset.fps_min = true;
        this._fps_min = value;
      }
    }

    public string Fps_avg
    {
      get
      {
        return _fps_avg;
      }
      set
      {
        __isset.fps_avg = true;
        this._fps_avg = value;
      }
    }

    public int Memory_max
    {
      get
      {
        return _memory_max;
      }
      set
      {
        __isset.memory_max = true;
        this._memory_max = value;
      }
    }

    public int Memory_min
    {
      get
      {
        return _memory_min;
      }
      set
      {
        __isset.memory_min = true;
        this._memory_min = value;
      }
    }

    public int Memory_avg
    {
      get
      {
        return _memory_avg;
      }
      set
      {
        __isset.memory_avg = true;
        this._memory_avg = value;
      }
    }

    public string Critical_frame_times_ratio
    {
      get
      {
        return _critical_frame_times_ratio;
      }
      set
      {
        __isset.critical_frame_times_ratio = true;
        this._critical_frame_times_ratio = value;
      }
    }

    /// <summary>
    /// Holds one presence flag per optional field. Because it is a struct in a public field,
    /// __isset can be changed in place, for example clearing a flag to leave a value out of Write
    /// without altering the value.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool networkId;
      public bool instanceId;
      public bool fps_max;
      public bool fps_min;
      public bool fps_avg;
      public bool memory_max;
      public bool memory_min;
      public bool memory_avg;
      public bool critical_frame_times_ratio;
    }

    /// <summary>
    /// All flags start false, so a new object writes only the eight required fields.
    /// </summary>
    public Isset __isset;

    /// <summary>
    /// Presets the event id and zeroes the two counters before any field is read or assigned.
    /// </summary>
    public FPSAndMemoryUsage() {
      this.EventId = 131;
      this.Fps = 0;
      this.Memory_usage = 0;
    }

    /// <summary>
    /// Runs the parameterless constructor first, then overwrites all eight required fields. It
    /// touches no optional field or flag.
    /// </summary>
    public FPSAndMemoryUsage(int eventId, int gameId, int zoneId, string playerId, int timestamp, string client_trigger_name, int fps, int memory_usage) : this() {
      this.EventId = eventId;
      this.GameId = gameId;
      this.ZoneId = zoneId;
      this.PlayerId = playerId;
      this.Timestamp = timestamp;
      this.Client_trigger_name = client_trigger_name;
      this.Fps = fps;
      this.Memory_usage = memory_usage;
    }

    /// <summary>
    /// Reads fields until the Stop marker and dispatches on field ID. A field whose wire type
    /// doesn't match the expected type, or whose ID is unknown, is skipped with TProtocolUtil.Skip
    /// so parsing continues. Presence of the required fields is tracked in locals and checked only
    /// after ReadStructEnd. Nothing is reset first, so reading into a used object keeps earlier
    /// optional values and flags for any field absent from the stream.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // Presence markers for required fields 1 to 8. Each is set only when its field arrives with
      // the expected type.
      bool isset_eventId = false;
      bool isset_gameId = false;
      bool isset_zoneId = false;
      bool isset_playerId = false;
      bool isset_timestamp = false;
      bool isset_client_trigger_name = false;
      bool isset_fps = false;
      bool isset_memory_usage = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // Stop ends the field list, and ReadStructEnd then closes the struct.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            // Example: if field 1 arrives as a string instead of I32, it is skipped, isset_eventId
            // stays false, and the check after the loop throws INVALID_DATA.
            if (field.Type == TType.I32) {
              EventId = iprot.ReadI32();
              isset_eventId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              GameId = iprot.ReadI32();
              isset_gameId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              ZoneId = iprot.ReadI32();
              isset_zoneId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.String) {
              PlayerId = iprot.ReadString();
              isset_playerId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              Timestamp = iprot.ReadI32();
              isset_timestamp = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.String) {
              Client_trigger_name = iprot.ReadString();
              isset_client_trigger_name = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.I32) {
              Fps = iprot.ReadI32();
              isset_fps = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.I32) {
              Memory_usage = iprot.ReadI32();
              isset_memory_usage = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.I32) {
              // Optional fields have no local marker here, because the property setter sets their
              // __isset flag.
              NetworkId = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.I32) {
              InstanceId = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.String) {
              Fps_max = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            if (field.Type == TType.String) {
              Fps_min = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 13:
            if (field.Type == TType.String) {
              Fps_avg = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 14:
            if (field.Type == TType.I32) {
              Memory_max = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 15:
            if (field.Type == TType.I32) {
              Memory_min = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 16:
            if (field.Type == TType.I32) {
              Memory_avg = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 17:
            if (field.Type == TType.String) {
              Critical_frame_times_ratio = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are consumed and ignored, which leaves the stream positioned at the next
          // field.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Checks the required fields in field order. The first missing one raises TProtocolException
      // with INVALID_DATA, by which point the struct has already been read to its end.
      if (!isset_eventId) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_gameId) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_zoneId) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_playerId) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_timestamp) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_client_trigger_name) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_fps) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
      if (!isset_memory_usage) {
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      }
    }

    /// <summary>
    /// Writes fields in ID order. The eight required fields go out unconditionally. Each optional
    /// field is written only when its __isset flag is on and, for strings, when the value is
    /// non-null. A Stop marker closes the list. Example: an object with the required fields plus
    /// Memory_max set writes fields 1 to 8, then 14, then Stop.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("FPSAndMemoryUsage");
      oprot.WriteStructBegin(struc);
      // This single TField is reused for every header. Each block sets Name, Type and ID before
      // WriteFieldBegin, so all three must be set when adding a field.
      TField field = new TField();
      field.Name = "eventId";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(EventId);
      oprot.WriteFieldEnd();
      field.Name = "gameId";
      field.Type = TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(GameId);
      oprot.WriteFieldEnd();
      field.Name = "zoneId";
      field.Type = TType.I32;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(ZoneId);
      oprot.WriteFieldEnd();
      field.Name = "playerId";
      field.Type = TType.String;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(PlayerId);
      oprot.WriteFieldEnd();
      field.Name = "timestamp";
      field.Type = TType.I32;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Timestamp);
      oprot.WriteFieldEnd();
      field.Name = "client_trigger_name";
      field.Type = TType.String;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Client_trigger_name);
      oprot.WriteFieldEnd();
      field.Name = "fps";
      field.Type = TType.I32;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Fps);
      oprot.WriteFieldEnd();
      field.Name = "memory_usage";
      field.Type = TType.I32;
      field.ID = 8;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Memory_usage);
      oprot.WriteFieldEnd();
      // Optional ints depend only on their flag, so a flagged 0 is still written.
      if (__isset.networkId) {
        field.Name = "networkId";
        field.Type = TType.I32;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NetworkId);
        oprot.WriteFieldEnd();
      }
      if (__isset.instanceId) {
        field.Name = "instanceId";
        field.Type = TType.I32;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(InstanceId);
        oprot.WriteFieldEnd();
      }
      // Both conditions matter: the flag shows the value was assigned, and the null test keeps a
      // null string out of the stream.
      if (Fps_max != null && __isset.fps_max) {
        field.Name = "fps_max";
        field.Type = TType.String;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Fps_max);
        oprot.WriteFieldEnd();
      }
      if (Fps_min != null && __isset.fps_min) {
        field.Name = "fps_min";
        field.Type = TType.String;
        field.ID = 12;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Fps_min);
        oprot.WriteFieldEnd();
      }
      if (Fps_avg != null && __isset.fps_avg) {
        field.Name = "fps_avg";
        field.Type = TType.String;
        field.ID = 13;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Fps_avg);
        oprot.WriteFieldEnd();
      }
      if (__isset.memory_max) {
        field.Name = "memory_max";
        field.Type = TType.I32;
        field.ID = 14;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Memory_max);
        oprot.WriteFieldEnd();
      }
      if (__isset.memory_min) {
        field.Name = "memory_min";
        field.Type = TType.I32;
        field.ID = 15;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Memory_min);
        oprot.WriteFieldEnd();
      }
      if (__isset.memory_avg) {
        field.Name = "memory_avg";
        field.Type = TType.I32;
        field.ID = 16;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Memory_avg);
        oprot.WriteFieldEnd();
      }
      if (Critical_frame_times_ratio != null && __isset.critical_frame_times_ratio) {
        field.Name = "critical_frame_times_ratio";
        field.Type = TType.String;
        field.ID = 17;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Critical_frame_times_ratio);
        oprot.WriteFieldEnd();
      }
      // Read loops until this Stop marker, so it marks where the struct's fields end.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists all required values, then the optional values under the same conditions Write uses, so
    /// the text matches what would be sent.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("FPSAndMemoryUsage(");
      __sb.Append(", EventId: ");
      __sb.Append(EventId);
      __sb.Append(", GameId: ");
      __sb.Append(GameId);
      __sb.Append(", ZoneId: ");
      __sb.Append(ZoneId);
      __sb.Append(", PlayerId: ");
      __sb.Append(PlayerId);
      __sb.Append(", Timestamp: ");
      __sb.Append(Timestamp);
      __sb.Append(", Client_trigger_name: ");
      __sb.Append(Client_trigger_name);
      __sb.Append(", Fps: ");
      __sb.Append(Fps);
      __sb.Append(", Memory_usage: ");
      __sb.Append(Memory_usage);
      if (__isset.networkId) {
        __sb.Append(", NetworkId: ");
        __sb.Append(NetworkId);
      }
      if (__isset.instanceId) {
        __sb.Append(", InstanceId: ");
        __sb.Append(InstanceId);
      }
      if (Fps_max != null && __isset.fps_max) {
        __sb.Append(", Fps_max: ");
        __sb.Append(Fps_max);
      }
      if (Fps_min != null && __isset.fps_min) {
        __sb.Append(", Fps_min: ");
        __sb.Append(Fps_min);
      }
      if (Fps_avg != null && __isset.fps_avg) {
        __sb.Append(", Fps_avg: ");
        __sb.Append(Fps_avg);
      }
      if (__isset.memory_max) {
        __sb.Append(", Memory_max: ");
        __sb.Append(Memory_max);
      }
      if (__isset.memory_min) {
        __sb.Append(", Memory_min: ");
        __sb.Append(Memory_min);
      }
      if (__isset.memory_avg) {
        __sb.Append(", Memory_avg: ");
        __sb.Append(Memory_avg);
      }
      if (Critical_frame_times_ratio != null && __isset.critical_frame_times_ratio) {
        __sb.Append(", Critical_frame_times_ratio: ");
        __sb.Append(Critical_frame_times_ratio);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }
}
