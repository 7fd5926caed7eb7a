namespace ArtistAssistant.Core.Notifications;

using System.Collections.Generic;
using System.Text.Json.Serialization;

[global::System.Text.Json.Serialization.JsonSourceGenerationOptionsAttribute(PropertyNamingPolicy = global::System.Text.Json.Serialization.JsonKnownNamingPolicy.CamelCase, UseStringEnumConverter = true)]
[global::System.Text.Json.Serialization.JsonSerializableAttribute(typeof(global::System.Collections.Generic.List<global::ArtistAssistant.Core.Notifications.NotificationRecord>))]
internal sealed partial class NotificationJsonContext : global::System.Text.Json.Serialization.JsonSerializerContext
{
}
