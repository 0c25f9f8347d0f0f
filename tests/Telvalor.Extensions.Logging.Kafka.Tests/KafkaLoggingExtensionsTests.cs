/*
 * These tests check the SetLogHandlers extensions on consumer and producer builders. Each test
 * confirms that the call returns the same builder, so it can be chained. It then checks that the
 * client's log messages and errors arrive either at an ILogger, under the templates "{Message}"
 * and "[{ErrorCode}] {Reason}", or at two string actions. Each test builds a client, serves it
 * through Eventually and checks what the handlers received.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;
using Telvalor.Extensions.Logging.Kafka;
using Xunit;
using Xunit.Sdk;

namespace Telvalor.Extensions.Logging.Kafka.Tests;

// Each test points a real client at a closed port on 127.0.0.1: librdkafka reports the refused
// connection both as a log message and as a Local_Transport error, so no broker is needed.
public class KafkaLoggingExtensionsTests
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own port, and Config
    /// and ErrorPrefix both use it.
    /// </summary>
    private readonly int port = ClosedPort();

    [Fact]
    public void ConsumerLoggerGetsLogsAndErrors()
    {
        var logger = new RecordingLogger();
        var builder = new ConsumerBuilder<Ignore, Ignore>(new ConsumerConfig(Config()) { GroupId = "g" });
        Assert.Same(builder, builder.SetLogHandlers(logger));
        using var consumer = builder.Build();
        // A consumer only runs its callbacks inside Consume, so polling is what serves it here.
        Eventually(() => consumer.Consume(TimeSpan.FromMilliseconds(100)), () => CheckLogger(logger.Entries));
    }

    [Fact]
    public void ConsumerActionsGetLogsAndErrors()
    {
        var logs = new ConcurrentQueue<string>();
        var errors = new ConcurrentQueue<string>();
        var builder = new ConsumerBuilder<Ignore, Ignore>(new ConsumerConfig(Config()) { GroupId = "g" });
        Assert.Same(builder, builder.SetLogHandlers(logs.Enqueue, errors.Enqueue));
        using var consumer = builder.Build();
        Eventually(() => consumer.Consume(TimeSpan.FromMilliseconds(100)), () => CheckActions(logs, errors));
    }

    [Fact]
    public void ProducerLoggerGetsLogsAndErrors()
    {
        var logger = new RecordingLogger();
        var builder = new ProducerBuilder<Null, Null>(new ProducerConfig(Config()));
        Assert.Same(builder, builder.SetLogHandlers(logger));
        using var producer = builder.Build();
        // The producer runs its callbacks on its own thread, so serving here only waits.
        Eventually(() => Thread.Sleep(100), () => CheckLogger(logger.Entries));
    }

    [Fact]
    public void ProducerActionsGetLogsAndErrors()
    {
        var logs = new ConcurrentQueue<string>();
        var errors = new ConcurrentQueue<string>();
        var builder = new ProducerBuilder<Null, Null>(new ProducerConfig(Config()));
        Assert.Same(builder, builder.SetLogHandlers(logs.Enqueue, errors.Enqueue));
        using var producer = builder.Build();
        Eventually(() => Thread.Sleep(100), () => CheckActions(logs, errors));
    }

    // "conf" debugging logs the configuration, so the braces of the client id reach a log message.
    private ClientConfig Config() =>
        new() { BootstrapServers = $"127.0.0.1:{port}", ClientId = "a {b}", Debug = "broker,conf" };

    private string ErrorPrefix => $"[Local_Transport] 127.0.0.1:{port}/bootstrap: ";

    private void CheckLogger(IEnumerable<Entry> entries)
    {
        // Only entries logged through the "{Message}" template count as plain log messages; error
        // entries use the other template.
        var logs = entries.Where(e => e.Format == "{Message}").ToList();
        Assert.Contains(logs, e => e.Level == LogLevel.Debug);
        Assert.Contains(logs, e => e.Level == LogLevel.Error && e.Text.Contains("Connection refused"));
        // The client id's braces must appear as literal text, so the log message must be passed as
        // a template argument and not used as the template itself.
        Assert.Contains(logs, e => e.Text.Contains("a {b}"));
        Assert.Contains(entries, e =>
            e.Format == "[{ErrorCode}] {Reason}" && e.Level == LogLevel.Error && e.Text.StartsWith(ErrorPrefix));
    }

    private void CheckActions(IEnumerable<string> logs, IEnumerable<string> errors)
    {
        // The log action must get the bare message, not text in the error's bracketed-code form.
        Assert.Contains(logs, l => l.Contains("Connection refused") && !l.StartsWith("[Local_Transport]"));
        Assert.Contains(errors, e => e.StartsWith(ErrorPrefix));
    }

    // Serves the client until the check passes, for at most 15 s.
    private static void Eventually(Action serve, Action check)
    {
        var deadline = DateTime.UtcNow.AddSeconds(15);
        while (true)
        {
            // Serving runs before every check, including the first, so each attempt gives the
            // client at least one poll or wait.
            serve();
            try { check(); return; }
            catch (XunitException) when (DateTime.UtcNow < deadline) { }
        }
    }

    private static int ClosedPort()
    {
        // Port 0 makes the operating system pick a free port; once the listener stops, nothing
        // listens there and connections are refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private record Entry(LogLevel Level, string? Format, string Text);

    private class RecordingLogger : ILogger
    {
        public ConcurrentQueue<Entry> Entries { get; } = new();

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception,
            Func<TState, Exception?, string> formatter)
        {
            // Format is null unless the state is a list of key/value pairs that holds an
            // "{OriginalFormat}" entry.
            var format = (state as IEnumerable<KeyValuePair<string, object?>>)?
                .FirstOrDefault(p => p.Key == "{OriginalFormat}").Value as string;
            Entries.Enqueue(new Entry(logLevel, format, formatter(state, exception)));
        }

        /// <summary>
        /// Every level is enabled, so Debug messages are recorded too.
        /// </summary>
        public bool IsEnabled(LogLevel logLevel) => true;

        public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    }
}
