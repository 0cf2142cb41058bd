/*
 * Two-valued enum naming a flow direction: Input is 0, Output is 1.
 */
using System.Runtime.CompilerServices;

namespace EZBlobService.Core
{
	public enum Direction
	{
		Input,
		Output
	}
}
