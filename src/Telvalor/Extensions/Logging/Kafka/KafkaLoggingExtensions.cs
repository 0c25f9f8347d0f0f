using System;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;

namespace Telvalor.Extensions.Logging.Kafka;

/// <summary>
/// Extension methods that route a Confluent.Kafka consumer's or producer's log and error callbacks
/// to an ILogger or to caller-supplied actions. Each overload sets both handlers and returns the
/// same builder, so calls can be chained before Build. Errors always go out at Error level as
/// "[code] reason", whatever the error's severity.
/// </summary>
public static class KafkaLoggingExtensions
{
    /// <summary>
    /// Override the default log & error handlers with Microsoft.Extensions.Logging loggers.
    /// </summary>
    /// <param name="builder">The consumer builder used to adjust the consumer configuration.</param>
    /// <param name="logger">Microsoft.Extensions.Logging logger.</param>
    /// <typeparam name="TKey">The consumer key type.</typeparam>
    /// <typeparam name="TValue">The consumer value type.</typeparam>
    /// <returns>Returns the same instance of the builder with the logger configured.</returns>
    public static ConsumerBuilder<TKey, TValue> SetLogHandlers<TKey, TValue>(
        this ConsumerBuilder<TKey, TValue> builder, ILogger logger) =>
        builder.SetLogHandler((_, message) =>
            {
                // LevelAs with MicrosoftExtensionsLogging yields an int on the LogLevel scale, so
                // a plain cast is enough and the library keeps the severity mapping.
                var level = (LogLevel)message.LevelAs(LogLevelType.MicrosoftExtensionsLogging);
                // The fixed "{Message}" template keeps braces in the broker's text from being read
                // as placeholders, and logs the text as a structured property.
                logger.Log(level, "{Message}", message.Message);
            })
            .SetErrorHandler((_, error) =>
                logger.LogError("[{ErrorCode}] {Reason}", error.Code, error.Reason));

    /// <summary>
    /// Override the default log & error handlers with Microsoft.Extensions.Logging loggers.
    /// </summary>
    /// <param name="builder">The consumer builder used to adjust the consumer configuration.</param>
    /// <param name="logHandler">Action to log the message (Log has already formatted the message with an additional \n.</param>
    /// <param name="errorHandler">Action to log the error (Error message has not be formatted with an additional \n.</param>
    /// <typeparam name="TKey">The consumer key type.</typeparam>
    /// <typeparam name="TValue">The consumer value type.</typeparam>
    /// <returns>Returns the same instance of the builder with the logger configured.</returns>
    public static ConsumerBuilder<TKey, TValue> SetLogHandlers<TKey, TValue>(
        this ConsumerBuilder<TKey, TValue> builder, Action<string> logHandler, Action<string> errorHandler) =>
        builder.SetLogHandler((_, message) => logHandler(message.Message))
            .SetErrorHandler((_, error) => errorHandler($"[{error.Code}] {error.Reason}"));
    
    /// <summary>
    /// Override the default log & error handlers with Microsoft.Extensions.Logging loggers.
    /// </summary>
    /// <param name="builder">The producer builder used to adjust the producer configuration.</param>
    /// <param name="logger">Microsoft.Extensions.Logging logger.</param>
    /// <typeparam name="TKey">The producer key type.</typeparam>
    /// <typeparam name="TValue">The producer value type.</typeparam>
    /// <returns>Returns the same instance of the builder with the logger configured.</returns>
    public static ProducerBuilder<TKey, TValue> SetLogHandlers<TKey, TValue>(
        this ProducerBuilder<TKey, TValue> builder, ILogger logger) =>
        builder.SetLogHandler((_, message) =>
            {
                // Same severity mapping as the consumer overload; the cast relies on LevelAs
                // returning LogLevel-compatible values.
                var level = (LogLevel)message.LevelAs(LogLevelType.MicrosoftExtensionsLogging);
                // Same template reason as the consumer overload: broker text is never parsed as a
                // format string.
                logger.Log(level, "{Message}", message.Message);
            })
            .SetErrorHandler((_, error) =>
                logger.LogError("[{ErrorCode}] {Reason}", error.Code, error.Reason));

    /// <summary>
    /// Override the default log & error handlers with Microsoft.Extensions.Logging loggers.
    /// </summary>
    /// <param name="builder">The producer builder used to adjust the producer configuration.</param>
    /// <param name="logHandler">Action to log the message (Log has already formatted the message with an additional \n.</param>
    /// <param name="errorHandler">Action to log the error (Error message has not be formatted with an additional \n.</param>
    /// <typeparam name="TKey">The producer key type.</typeparam>
    /// <typeparam name="TValue">The producer value type.</typeparam>
    /// <returns>Returns the same instance of the builder with the logger configured.</returns>
    public static ProducerBuilder<TKey, TValue> SetLogHandlers<TKey, TValue>(
        this ProducerBuilder<TKey, TValue> builder, Action<string> logHandler, Action<string> errorHandler) =>
        builder.SetLogHandler((_, message) => logHandler(message.Message))
            .SetErrorHandler((_, error) => errorHandler($"[{error.Code}] {error.Reason}"));
}
