#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace PELSALIA.AoK.Generated.Protobuf {

  /// <summary>Holder for reflection information generated from SubMessages.proto</summary>
  public static class SubMessagesReflection {
    #region Descriptor
    /// <summary>File descriptor for SubMessages.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // C# runs the static constructor before this getter's first use, so callers never see the
      // field unset. If construction threw, for example on malformed descriptor bytes, every
      // access here throws TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// The static constructor assigns this field once, and nothing shown writes it again, so every
    /// caller shares the same descriptor instance for the life of the process.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this constructor at most once, on first use of the class, and other threads
    /// wait until it finishes. All descriptor setup happens here, eagerly, for every message type
    /// at the same time.
    /// </summary>
    static SubMessagesReflection() {
      // The Base64 text is split into quoted chunks, which are joined by four string.Concat groups
      // and then by the + operators; only the full joined string is meaningful. Editing any chunk
      // changes the serialized descriptor. FromBase64String throws FormatException if the
      // characters or the final padding stop forming valid Base64, and valid but altered bytes can
      // fail later when FromGeneratedCode parses them. The bytes are a serialized
      // FileDescriptorProto, which is the input FromGeneratedCode expects.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFTdWJNZXNzYWdlcy5wcm90bxoSTWVzc2FnZUVudW1zLnByb3RvIjwKCUl0",
            "ZW1QYXJhbRIOCgZ0eXBlSWQYASABKAUSDgoGYW1vdW50GAIgASgDEg8KB3N0",
            "YWdlSWQYAyABKAUi2QEKFVBlbmRpbmdJbnZlbnRvcnlQYXJhbRISCgp0cmFu",
            "c2ZlcklkGAEgASgDEg4KBnR5cGVJZBgCIAEoBRIQCghzb3VyY2VJZBgDIAEo",
            "BRIUCgxjcmVhdGlvblRpbWUYBCABKAUSHAoIcmVzb3VyY2UYBSADKAsyCi5J",
            "dGVtUGFyYW0SHAoIYnVpbGRpbmcYBiADKAsyCi5JdGVtUGFyYW0SGwoHcGFj",
            "a2FnZRgHIAMoCzIKLkl0ZW1QYXJhbRIbCgdwaWN0dXJlGAggAygLMgouSXRl",
            "bVBhcmFtIiUKDVBvc2l0aW9uUGFyYW0SCQoBeBgBIAEoBRIJCgF5GAIgASgF",
            "IvkCCglCdWZmUGFyYW0SCgoCaWQYASABKAUSJQoJaGllcmFyY2h5GAIgASgO",
            "MhIuQnVmZkhpZXJhcmNoeVR5cGUSEwoLaGllcmFyY2h5SWQYAyABKAUSIQoH",
            "Y29udGV4dBgEIAEoDjIQLkJ1ZmZDb250ZXh0VHlwZRIfCgZ0YXJnZXQYBSAB",
            "KA4yDy5CdWZmVGFyZ2V0VHlwZRIQCgh0YXJnZXRJZBgGIAEoBRIQCghhZGRp",
            "dGlvbhgHIAEoARIWCg5mYWN0b3JBZGRpdGlvbhgIIAEoARIcChRmYWN0b3JN",
            "dWx0aXBsaWNhdGlvbhgJIAEoARINCgVvblRvcBgKIAEoARIOCgZ0eXBlSWQY",
            "CyABKAUSFQoNcmVtYWluaW5nVGltZRgMIAEoBRIkChxmYWN0b3JBZGRpdGlv",
            "bk11bHRpcGxpY2F0aW9uGA0gASgBEioKImZhY3RvckFkZGl0aW9uTXVsdGlw",
            "bGljYXRpb25UYXJnZXQYDiABKAEi1gEKDUJ1aWxkaW5nUGFyYW0SCgoCaWQY",
            "ASABKAUSDgoGdHlwZUlkGAIgASgFEg0KBXN0YWdlGAMgASgFEgwKBHBvc1gY",
            "BCABKAUSDAoEcG9zWRgFIAEoBRIPCgdmbGlwcGVkGAYgASgIEiEKBXN0YXRl",
            "GAcgASgOMhIuQnVpbGRpbmdTdGF0ZVR5cGUSFQoNcmVtYWluaW5nVGltZRgI",
            "IAEoBRIQCghyZWNpcGVJZBgJIAEoBRIRCglib29zdGVySWQYCiABKAUSDgoG",
            "YW1vdW50GAsgASgFIiQKB1hwUGFyYW0SCgoCeHAYASABKAMSDQoFbGV2ZWwY",
            "AiABKAUigQEKD1Byb2R1Y3Rpb25QYXJhbRIOCgZmYXJtSWQYASABKAUSEgoK",
            "YnVpbGRpbmdJZBgCIAEoBRIQCghyZWNpcGVJZBgDIAEoBRIRCglib29zdGVy")
      + string.Concat(
            "SWQYBCABKAUSDgoGYW1vdW50GAUgASgFEhUKDXJlbWFpbmluZ1RpbWUYBiAB",
            "KAUibwoNQ29udHJhY3RQYXJhbRISCgpjb250cmFjdElkGAEgASgFEhAKCHZp",
            "c3VhbElkGAIgASgFEhUKDXJlbWFpbmluZ1RpbWUYAyABKAUSEAoIcmV3YXJk",
            "SWQYBCABKAUSDwoHb3JkZXJJZBgFIAMoBSKeAQoKRXZlbnRQYXJhbRIPCgdl",
            "dmVudElkGAEgASgFEg4KBnR5cGVJZBgCIAEoBRIRCglzdGFydFRpbWUYAyAB",
            "KAUSEAoIZHVyYXRpb24YBCABKAUSIQoGcGxheWVyGAUgASgLMhEuUGxheWVy",
            "RXZlbnRQYXJhbRIVCg1tYXhEaWZmaWN1bHR5GAYgASgFEhAKCHJld2FyZElk",
            "GAcgASgFIjgKEFBsYXllckV2ZW50UGFyYW0SEgoKZGlmZmljdWx0eRgBIAEo",
            "BRIQCghmaW5pc2hlZBgCIAEoCCJrCg5GYXJtRXZlbnRQYXJhbRIPCgdldmVu",
            "dElkGAEgASgFEg4KBnR5cGVJZBgCIAEoBRIRCglzdGFydFRpbWUYAyABKAUS",
            "EAoIZHVyYXRpb24YBCABKAUSEwoLZmFybUNyZWF0ZWQYBSABKAgimAEKEkN1",
            "c3RvbWVyRXZlbnRQYXJhbRIPCgdldmVudElkGAEgASgFEg4KBnR5cGVJZBgC",
            "IAEoBRIRCglzdGFydFRpbWUYAyABKAUSEAoIZHVyYXRpb24YBCABKAUSEgoK",
            "ZGlmZmljdWx0eRgFIAEoBRISCgpjdXN0b21lcklkGAYgASgFEhQKDHNhdGlz",
            "ZmFjdGlvbhgHIAEoBSKbAQoKVHJhZGVQYXJhbRIPCgdvZmZlcklkGAEgASgF",
            "EhQKDGJvdWdodEFtb3VudBgCIAEoBRIUCgxtYXhQdXJjaGFzZXMYAyABKAUS",
            "GAoEY29zdBgEIAMoCzIKLkl0ZW1QYXJhbRIkCgZyZXdhcmQYBSADKAsyFC5S",
            "ZXNvdXJjZVJld2FyZFBhcmFtEhAKCGRpc2NvdW50GAYgASgFIo0BCgpRdWVz",
            "dFBhcmFtEg8KB3F1ZXN0SWQYASABKAUSHgoFc3RhdGUYAyABKA4yDy5RdWVz",
            "dFN0YXRlVHlwZRIdCgR0YXNrGAQgAygLMg8uUXVlc3RUYXNrUGFyYW0SGAoQ",
            "aGFzUmVtYWluaW5nVGltZRgFIAEoCBIVCg1yZW1haW5pbmdUaW1lGAYgASgF",
            "Ij8KDlF1ZXN0VGFza1BhcmFtEg0KBWluZGV4GAEgASgFEg4KBml0ZW1JZBgC",
            "IAEoBRIOCgZhbW91bnQYAyABKAUiMQoTUmVzb3VyY2VSZXdhcmRQYXJhbRIK",
            "CgJpZBgBIAEoBRIOCgZhbW91bnQYAiABKAUiQgoTQnVpbGRpbmdSZXdhcmRQ",
            "YXJhbRIKCgJpZBgBIAEoBRIOCgZhbW91bnQYAiABKAUSDwoHc3RhZ2VJZBgD",
            "IAEoBSIwChJQYWNrYWdlUmV3YXJkUGFyYW0SCgoCaWQYASABKAUSDgoGYW1v",
            "dW50GAIgASgFIjcKGVByb2ZpbGVQaWN0dXJlUmV3YXJkUGFyYW0SCgoCaWQY",
            "ASABKAUSDgoGYW1vdW50GAIgASgFIjMKFVJhbmRvbVBvb2xSZXdhcmRQYXJh",
            "bRIKCgJpZBgBIAEoBRIOCgZhbW91bnQYAiABKAUiqwEKFENvbm5lY3RlZFBs",
            "YXllclBhcmFtEgoKAmlkGAEgASgDEgwKBG5hbWUYAiABKAkSFQoNbGFzdExv",
            "Z2luVGltZRgDIAEoBRIKCgJ4cBgEIAEoAxINCgVsZXZlbBgFIAEoBRISCgph")
      + string.Concat(
            "bW91bnRHb2xkGAYgASgDEhkKEWFtb3VudEZhcm1Eb2xsYXJzGAcgASgDEhgK",
            "EHByb2ZpbGVQaWN0dXJlSWQYCCABKAMiYQoRRnJpZW5kUG9pbnRzUGFyYW0S",
            "EAoIcGxheWVySWQYASABKAMSDAoEbmFtZRgCIAEoCRIKCgJ4cBgDIAEoAxIO",
            "CgZhbW91bnQYBCABKAMSEAoIZnJpZW5kSWQYBSABKAki4QEKD0Nvb3BNZW1i",
            "ZXJQYXJhbRIQCghwbGF5ZXJJZBgBIAEoAxIMCgRuYW1lGAIgASgJEgwKBHJv",
            "bGUYAyABKAUSCgoCeHAYBCABKAMSEAoIeHBBdEpvaW4YBSABKAMSCgoCbHAY",
            "BiABKAMSEAoIam9pblRpbWUYByABKAUSGAoQcHJvZmlsZVBpY3R1cmVJZBgI",
            "IAEoBRIRCglsb2dpblRpbWUYCSABKAUSEAoIZG9uYXRpb24YCiABKAMSJQod",
            "c2Vjb25kc1VudGlsQ29vcFByb2plY3RBY2Nlc3MYCyABKAUiZwoPQ29vcElu",
            "dml0ZVBhcmFtEhAKCHBsYXllcklkGAEgASgDEgwKBG5hbWUYAiABKAkSEgoK",
            "aW52aXRlVGltZRgDIAEoBRIQCghob3N0TmFtZRgEIAEoCRIOCgZjb29wSWQY",
            "BSABKAMiVgoVQ29vcE1lbWJlclBvaW50c1BhcmFtEhAKCHBsYXllcklkGAEg",
            "ASgDEgwKBG5hbWUYAiABKAkSDQoFbGV2ZWwYAyABKAUSDgoGYW1vdW50GAQg",
            "ASgDItYBCglDb29wUGFyYW0SCgoCaWQYASABKAMSCgoCeHAYAiABKAMSEAoI",
            "bGFuZ3VhZ2UYAyABKAkSEwoLbWVtYmVyQ291bnQYBCABKAUSEwoLbWVtYmVy",
            "TGltaXQYBSABKAUSEAoIbWluTGV2ZWwYBiABKAUSEgoKam9pblBvbGljeRgH",
            "IAEoBRIMCgRuYW1lGAggASgJEhMKC2Rlc2NyaXB0aW9uGAkgASgJEhQKDGNy",
            "ZWF0aW9uVGltZRgKIAEoBRIWCg5pbnRlcm5hbE5vdGljZRgLIAEoCSJSChRD",
            "b29wUHJvamVjdFR5cGVQYXJhbRIOCgZ0eXBlSWQYASABKAUSEwoLY29tcGxl",
            "dGlvbnMYAiABKAUSFQoNbWF4RGlmZmljdWx0eRgDIAEoBSKYAQoQQ29vcFBy",
            "b2plY3RQYXJhbRIRCglwcm9qZWN0SWQYASABKAUSDgoGdHlwZUlkGAIgASgF",
            "EhIKCmRpZmZpY3VsdHkYAyABKAUSEQoJY29tcGxldGVkGAQgASgIEhUKDXJl",
            "bWFpbmluZ1RpbWUYBSABKAUSIwoEdGFzaxgGIAMoCzIVLkNvb3BQcm9qZWN0",
            "VGFza1BhcmFtIjYKFENvb3BQcm9qZWN0VGFza1BhcmFtEg4KBml0ZW1JZBgB",
            "IAEoBRIOCgZhbW91bnQYAiABKAUiMgoNUmVzZWFyY2hQYXJhbRISCgpyZXNl",
            "YXJjaElkGAEgASgFEg0KBWxldmVsGAIgASgFIjgKEEltcHJvdmVtZW50UGFy",
            "YW0SFQoNaW1wcm92ZW1lbnRJZBgBIAEoBRINCgVsZXZlbBgCIAEoBSKEAQoN",
            "T3V0c2tpcnRQYXJhbRIOCgZ0eXBlSWQYASABKAUSCgoCeHAYAiABKAMSDQoF",
            "c3RhZ2UYAyABKAUSEAoIcmVjaXBlSWQYBCABKAUSDgoGYW1vdW50GAUgASgF",
            "EiYKC2ltcHJvdmVtZW50GAYgAygLMhEuSW1wcm92ZW1lbnRQYXJhbSJIChFG",
            "YWNlYm9va0dpZnRQYXJhbRIRCglwYWNrYWdlSWQYASABKAUSEgoKZmFjZWJv",
            "b2tJZBgCIAEoCRIMCgRpbmZvGAMgASgJIlUKE0ZhY2Vib29rRnJpZW5kUGFy")
      + string.Concat(
            "YW0SEAoIcGxheWVySWQYASABKAMSDAoEbmFtZRgCIAEoCRIKCgJ4cBgDIAEo",
            "AxISCgpmYWNlYm9va0lkGAQgASgJImoKEExlYWd1ZUV2ZW50UGFyYW0SDwoH",
            "ZXZlbnRJZBgBIAEoBRIOCgZ0eXBlSWQYAiABKAUSEQoJc3RhcnRUaW1lGAMg",
            "ASgFEhAKCGR1cmF0aW9uGAQgASgFEhAKCHJld2FyZElkGAUgASgFIk0KGExl",
            "YWd1ZUV2ZW50UHJvZ3Jlc3NQYXJhbRIPCgdldmVudElkGAEgASgFEhAKCGxl",
            "YWd1ZUlkGAIgASgFEg4KBnBvaW50cxgDIAEoAyJkChJMZWFndWVSYW5raW5n",
            "UGFyYW0SCgoCaWQYASABKAMSCgoCeHAYAiABKAMSDAoEbmFtZRgDIAEoCRIO",
            "CgZwb2ludHMYBCABKAMSGAoQcHJvZmlsZVBpY3R1cmVJZBgFIAEoBSKIAQoQ",
            "Q29vcE1lc3NhZ2VQYXJhbRIlCgttZXNzYWdlVHlwZRgBIAEoDjIQLkNvb3BN",
            "ZXNzYWdlVHlwZRIUCgxjcmVhdGlvblRpbWUYAiABKAUSEQoJdmFyaWFibGUx",
            "GAMgASgJEhEKCXZhcmlhYmxlMhgEIAEoCRIRCgl2YXJpYWJsZTMYBSABKAki",
            "wAEKEkxpbWl0ZWRBY3Rpb25QYXJhbRIgCgR0eXBlGAEgASgOMhIuTGltaXRl",
            "ZEFjdGlvblR5cGUSDgoGYW1vdW50GAIgASgFEhEKCW1heEFtb3VudBgDIAEo",
            "BRIZChFzZWNvbmRzVW50aWxSZXNldBgEIAEoBRIeChZyZXNldER1cmF0aW9u",
            "SW5TZWNvbmRzGAUgASgFEioKCXJlc2V0VHlwZRgGIAEoDjIXLkxpbWl0ZWRB",
            "Y3Rpb25SZXNldFR5cGUiKgoKT2ZmZXJQYXJhbRIKCgJpZBgBIAEoDRIQCghk",
            "dXJhdGlvbhgCIAEoBSJpCg5XZWJTaG9wUGFja2FnZRIKCgJpZBgBIAEoAxIN",
            "CgVwcmljZRgCIAEoBRIUCgxjdXJyZW5jeUNvZGUYAyABKAkSEwoLcHJvdmlk",
            "ZXJJZHMYBCADKAUSEQoJcGFja2FnZUlkGAUgASgJImYKD1dlYlNob3BQcm92",
            "aWRlchIKCgJpZBgBIAEoBRITCgtjb3VudHJ5Q29kZRgCIAEoCRIRCgltaW5B",
            "bW91bnQYAyABKAUSEQoJbWF4QW1vdW50GAQgASgFEgwKBHR5cGUYBSABKAki",
            "ZgoWUGxheWVyUHJlZmVyZW5jZXNQYXJhbRIwCghwbGF0Zm9ybRgBIAEoDjIe",
            "LlBsYXllclByZWZlcmVuY2VzUGxhdGZvcm1UeXBlEgsKA2tleRgCIAEoCRIN",
            "CgV2YWx1ZRgDIAEoCSJaChlQbGF5ZXJQcmVmZXJlbmNlc0tleVBhcmFtEjAK",
            "CHBsYXRmb3JtGAEgASgOMh4uUGxheWVyUHJlZmVyZW5jZXNQbGF0Zm9ybVR5",
            "cGUSCwoDa2V5GAIgASgJIsoBChFTdWJzY3JpcHRpb25QYXJhbRIPCgdvcmRl",
            "cklkGAEgASgJEg4KBnR5cGVJZBgCIAEoBRIYChByZW1haW5pbmdTZWNvbmRz",
            "GAMgASgFEiwKCmxhc3RVcGRhdGUYBCABKA4yGC5TdWJzY3JpcHRpb25VcGRh",
            "dGVFdmVudBINCgVsZXZlbBgFIAEoBRIfCgtyZW1vdmVCdWZmcxgGIAMoCzIK",
            "LkJ1ZmZQYXJhbRIcCghhZGRCdWZmcxgHIAMoCzIKLkJ1ZmZQYXJhbUJLCiBj",
            "b20uZ29vZGdhbWVzdHVkaW9zLmFvay5wcm90b2J1ZkIKU3ViTWVzc2FnZaoC",
            "GkdHUy5Bb0suR2VuZXJhdGVkLlByb3RvYnVmYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes, links type references to the dependency array (here
      // only MessageEnumsReflection.Descriptor), and pairs each message declared in the descriptor
      // with the entry at the same position in the inner GeneratedClrTypeInfo array. The array
      // order must therefore match the declaration order in the bytes. Each string array names the
      // C# properties for that message's fields in field order. For example, ItemParam's TypeId,
      // Amount and StageId map to its first, second and third fields. The four trailing nulls mean
      // no oneofs, nested enums, extensions or nested messages, and the outer null means this file
      // declares no top-level enums.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::PELSALIA.AoK.Generated.Protobuf.MessageEnumsReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ItemParam), global::PELSALIA.AoK.Generated.Protobuf.ItemParam.Parser, new[]{ "TypeId", "Amount", "StageId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.PendingInventoryParam), global::PELSALIA.AoK.Generated.Protobuf.PendingInventoryParam.Parser, new[]{ "TransferId", "TypeId", "SourceId", "CreationTime", "Resource", "Building", "Package", "Picture" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.PositionParam), global::PELSALIA.AoK.Generated.Protobuf.PositionParam.Parser, new[]{ "X", "Y" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.BuffParam), global::PELSALIA.AoK.Generated.Protobuf.BuffParam.Parser, new[]{ "Id", "Hierarchy", "HierarchyId", "Context", "Target", "TargetId", "Addition", "FactorAddition", "FactorMultiplication", "OnTop", "TypeId", "RemainingTime", "FactorAdditionMultiplication", "FactorAdditionMultiplicationTarget" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.BuildingParam), global::PELSALIA.AoK.Generated.Protobuf.BuildingParam.Parser, new[]{ "Id", "TypeId", "Stage", "PosX", "PosY", "Flipped", "State", "RemainingTime", "RecipeId", "BoosterId", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.XpParam), global::PELSALIA.AoK.Generated.Protobuf.XpParam.Parser, new[]{ "Xp", "Level" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ProductionParam), global::PELSALIA.AoK.Generated.Protobuf.ProductionParam.Parser, new[]{ "FarmId", "BuildingId", "RecipeId", "BoosterId", "Amount", "RemainingTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ContractParam), global::PELSALIA.AoK.Generated.Protobuf.ContractParam.Parser, new[]{ "ContractId", "VisualId", "RemainingTime", "RewardId", "OrderId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.EventParam), global::PELSALIA.AoK.Generated.Protobuf.EventParam.Parser, new[]{ "EventId", "TypeId", "StartTime", "Duration", "Player", "MaxDifficulty", "RewardId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.PlayerEventParam), global::PELSALIA.AoK.Generated.Protobuf.PlayerEventParam.Parser, new[]{ "Difficulty", "Finished" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.FarmEventParam), global::PELSALIA.AoK.Generated.Protobuf.FarmEventParam.Parser, new[]{ "EventId", "TypeId", "StartTime", "Duration", "FarmCreated" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CustomerEventParam), global::PELSALIA.AoK.Generated.Protobuf.CustomerEventParam.Parser, new[]{ "EventId", "TypeId", "StartTime", "Duration", "Difficulty", "CustomerId", "Satisfaction" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.TradeParam), global::PELSALIA.AoK.Generated.Protobuf.TradeParam.Parser, new[]{ "OfferId", "BoughtAmount", "MaxPurchases", "Cost", "Reward", "Discount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.QuestParam), global::PELSALIA.AoK.Generated.Protobuf.QuestParam.Parser, new[]{ "QuestId", "State", "Task", "HasRemainingTime", "RemainingTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.QuestTaskParam), global::PELSALIA.AoK.Generated.Protobuf.QuestTaskParam.Parser, new[]{ "Index", "ItemId", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ResourceRewardParam), global::PELSALIA.AoK.Generated.Protobuf.ResourceRewardParam.Parser, new[]{ "Id", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.BuildingRewardParam), global::PELSALIA.AoK.Generated.Protobuf.BuildingRewardParam.Parser, new[]{ "Id", "Amount", "StageId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.PackageRewardParam), global::PELSALIA.AoK.Generated.Protobuf.PackageRewardParam.Parser, new[]{ "Id", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ProfilePictureRewardParam), global::PELSALIA.AoK.Generated.Protobuf.ProfilePictureRewardParam.Parser, new[]{ "Id", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.RandomPoolRewardParam), global::PELSALIA.AoK.Generated.Protobuf.RandomPoolRewardParam.Parser, new[]{ "Id", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ConnectedPlayerParam), global::PELSALIA.AoK.Generated.Protobuf.ConnectedPlayerParam.Parser, new[]{ "Id", "Name", "LastLoginTime", "Xp", "Level", "AmountGold", "AmountFarmDollars", "ProfilePictureId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.FriendPointsParam), global::PELSALIA.AoK.Generated.Protobuf.FriendPointsParam.Parser, new[]{ "PlayerId", "Name", "Xp", "Amount", "FriendId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopMemberParam), global::PELSALIA.AoK.Generated.Protobuf.CoopMemberParam.Parser, new[]{ "PlayerId", "Name", "Role", "Xp", "XpAtJoin", "Lp", "JoinTime", "ProfilePictureId", "LoginTime", "Donation", "SecondsUntilCoopProjectAccess" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopInviteParam), global::PELSALIA.AoK.Generated.Protobuf.CoopInviteParam.Parser, new[]{ "PlayerId", "Name", "InviteTime", "HostName", "CoopId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopMemberPointsParam), global::PELSALIA.AoK.Generated.Protobuf.CoopMemberPointsParam.Parser, new[]{ "PlayerId", "Name", "Level", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopParam), global::PELSALIA.AoK.Generated.Protobuf.CoopParam.Parser, new[]{ "Id", "Xp", "Language", "MemberCount", "MemberLimit", "MinLevel", "JoinPolicy", "Name", "Description", "CreationTime", "InternalNotice" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopProjectTypeParam), global::PELSALIA.AoK.Generated.Protobuf.CoopProjectTypeParam.Parser, new[]{ "TypeId", "Completions", "MaxDifficulty" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopProjectParam), global::PELSALIA.AoK.Generated.Protobuf.CoopProjectParam.Parser, new[]{ "ProjectId", "TypeId", "Difficulty", "Completed", "RemainingTime", "Task" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopProjectTaskParam), global::PELSALIA.AoK.Generated.Protobuf.CoopProjectTaskParam.Parser, new[]{ "ItemId", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ResearchParam), global::PELSALIA.AoK.Generated.Protobuf.ResearchParam.Parser, new[]{ "ResearchId", "Level" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.ImprovementParam), global::PELSALIA.AoK.Generated.Protobuf.ImprovementParam.Parser, new[]{ "ImprovementId", "Level" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.OutskirtParam), global::PELSALIA.AoK.Generated.Protobuf.OutskirtParam.Parser, new[]{ "TypeId", "Xp", "Stage", "RecipeId", "Amount", "Improvement" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.FacebookGiftParam), global::PELSALIA.AoK.Generated.Protobuf.FacebookGiftParam.Parser, new[]{ "PackageId", "FacebookId", "Info" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.FacebookFriendParam), global::PELSALIA.AoK.Generated.Protobuf.FacebookFriendParam.Parser, new[]{ "PlayerId", "Name", "Xp", "FacebookId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.LeagueEventParam), global::PELSALIA.AoK.Generated.Protobuf.LeagueEventParam.Parser, new[]{ "EventId", "TypeId", "StartTime", "Duration", "RewardId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.LeagueEventProgressParam), global::PELSALIA.AoK.Generated.Protobuf.LeagueEventProgressParam.Parser, new[]{ "EventId", "LeagueId", "Points" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.LeagueRankingParam), global::PELSALIA.AoK.Generated.Protobuf.LeagueRankingParam.Parser, new[]{ "Id", "Xp", "Name", "Points", "ProfilePictureId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.CoopMessageParam), global::PELSALIA.AoK.Generated.Protobuf.CoopMessageParam.Parser, new[]{ "MessageType", "CreationTime", "Variable1", "Variable2", "Variable3" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.LimitedActionParam), global::PELSALIA.AoK.Generated.Protobuf.LimitedActionParam.Parser, new[]{ "Type", "Amount", "MaxAmount", "SecondsUntilReset", "ResetDurationInSeconds", "ResetType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.OfferParam), global::PELSALIA.AoK.Generated.Protobuf.OfferParam.Parser, new[]{ "Id", "Duration" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.WebShopPackage), global::PELSALIA.AoK.Generated.Protobuf.WebShopPackage.Parser, new[]{ "Id", "Price", "CurrencyCode", "ProviderIds", "PackageId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.WebShopProvider), global::PELSALIA.AoK.Generated.Protobuf.WebShopProvider.Parser, new[]{ "Id", "CountryCode", "MinAmount", "MaxAmount", "Type" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.PlayerPreferencesParam), global::PELSALIA.AoK.Generated.Protobuf.PlayerPreferencesParam.Parser, new[]{ "Platform", "Key", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.PlayerPreferencesKeyParam), global::PELSALIA.AoK.Generated.Protobuf.PlayerPreferencesKeyParam.Parser, new[]{ "Platform", "Key" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::PELSALIA.AoK.Generated.Protobuf.SubscriptionParam), global::PELSALIA.AoK.Generated.Protobuf.SubscriptionParam.Parser, new[]{ "OrderId", "TypeId", "RemainingSeconds", "LastUpdate", "Level", "RemoveBuffs", "AddBuffs" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
