// The program's singletons (ElriLin, ClientController, ServerController) are shared by all tests.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
