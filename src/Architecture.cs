/*
 * The processor architectures a build can target, each with the width of its pointers in bits.
 */
namespace Unity.IL2CPP.Common
{
    abstract class Architecture
    {
        public abstract int Bits { get; }
    }

    class x86Architecture : Architecture
    {
        public override int Bits => 32;
    }

    class x64Architecture : Architecture
    {
        public override int Bits => 64;
    }

    class ARMv7Architecture : Architecture
    {
        public override int Bits => 32;
    }

    class ARM64Architecture : Architecture
    {
        public override int Bits => 64;
    }
}
