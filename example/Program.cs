using System;
using Confluent.Kafka;
using Microsoft.Extensions.Logging;
using Telvalor.Extensions.Logging.Kafka;

// Runs a producer and a consumer against the given bootstrap servers for a few seconds and prints
// what their log and error callbacks report: the producer through an ILogger, the consumer through actions.
var servers = args.Length > 0 ? args[0] : "localhost:9092";

using var loggerFactory = LoggerFactory.Create(logging => logging.AddConsole());

using var producer = new ProducerBuilder<Null, string>(new ProducerConfig { BootstrapServers = servers })
    .SetLogHandlers(loggerFactory.CreateLogger("producer"))
    .Build();

using var consumer = new ConsumerBuilder<Ignore, string>(
        new ConsumerConfig { BootstrapServers = servers, GroupId = "example" })
    .SetLogHandlers(log => Console.WriteLine($"consumer log: {log}"),
        error => Console.WriteLine($"consumer error: {error}"))
    .Build();

// The consumer serves its callbacks while consuming; the producer serves them on its own thread.
var end = DateTime.UtcNow.AddSeconds(5);
while (DateTime.UtcNow < end)
{
    consumer.Consume(TimeSpan.FromMilliseconds(100));
}
