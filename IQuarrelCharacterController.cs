/*
 * Contract exposing a command set and a Think step with arbitrary arguments.
 */
namespace Quarrel
{
    public interface IQuarrelCharacterController
    {
        QuarrelCharacterCommands Commands{get;}
        
        void Think(params object[] a);
    }
}
