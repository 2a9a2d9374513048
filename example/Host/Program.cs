// Builds the example host with no extra service registrations and runs it until shutdown.
ExampleHost.Build(args).Run();
