using System;
using System.IO;
using System.Threading.Tasks;
using Quilting.Common;
using Quilting.Common.Enumerations;
using Quilting.Common.QRegistry;
using Updater.Model;
using Xunit;
using static TestSetup;

public class ModelTests
{
    private readonly UpdaterModel _model = UpdaterModel.ConstructTestModel();

    private static bool RunsAndReturns(UpdateStep step)
    {
        var run = Task.Run(() => step.Run());
        Assert.True(run.Wait(TimeSpan.FromSeconds(10)), step + ".Run() did not return");
        return run.Result;
    }

    [Fact]
    public void RegistryStepsRunThroughRunAndStoreTheirValues()
    {
        SetRegistry(RegistryUtilities.SimulationRegistryName, null);
        Assert.True(MachineNameUtilities.IsMasterCandidate(true));

        Assert.True(RunsAndReturns(new UpdateStep.OemStep(_model, OemTypes.Peltetor)));
        Assert.True(RunsAndReturns(new UpdateStep.MachineTypeStep(_model, MachineTypes.PeltetorInternational3)));
        Assert.True(RunsAndReturns(new UpdateStep.FlagStep(_model, false)));

        Assert.Equal(OemTypes.Peltetor, RegistryUtilities.OemType);
        Assert.Equal(MachineTypes.PeltetorInternational3, RegistryUtilities.MachineType);
        Assert.False(MachineNameUtilities.IsMasterCandidate(true));
    }

    [Fact]
    public void ArrayStepDeletesItsFiles()
    {
        string file = WriteFile(NewFolder(), "old.dll", "x");

        Assert.True(RunsAndReturns(new UpdateStep.ArrayStep(_model, new[] { file })));

        Assert.False(File.Exists(file));
    }

    [Theory]
    [InlineData(OemTypes.ValteLor, MachineTypes.NihonPhase3Domestic, MachineTypes.NihonPhase3Domestic)]
    [InlineData(OemTypes.ValteLor, MachineTypes.Peltetor, MachineTypes.InternationalNew)]
    [InlineData(OemTypes.Peltetor, MachineTypes.PeltetorInternational, MachineTypes.PeltetorInternational)]
    [InlineData(OemTypes.Peltetor, MachineTypes.Alribex, MachineTypes.Peltetor)]
    [InlineData(OemTypes.Alribex, MachineTypes.Sweet, MachineTypes.Alribex)]
    [InlineData(OemTypes.VelraTo, MachineTypes.PeltetorInternational2, MachineTypes.PeltetorInternational2)]
    [InlineData(OemTypes.VelraTo, MachineTypes.Undefined, MachineTypes.VelraToCrafty)]
    public void DetermineMachineTypeKeepsTheBrandsTypesAndFallsBackOtherwise(OemTypes brand, MachineTypes stored, MachineTypes expected)
    {
        RegistryUtilities.MachineType = stored;
        _model.OemType = brand;

        Assert.Equal(expected, _model.DetermineMachineType());
    }

    [Fact]
    public void DetermineMachineTypeWithoutABrandIsUndefined()
    {
        Assert.Equal(MachineTypes.Undefined, new ModelWithoutBrand().DetermineMachineType());
    }

    private sealed class ModelWithoutBrand : UpdaterModel
    {
        public ModelWithoutBrand() : base(null)
        {
        }
    }
}
