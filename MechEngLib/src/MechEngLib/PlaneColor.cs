namespace MechEngLib
{
	//Pre-defined colors for planes

	public struct PLANECOLOR
	{
		public byte nR;
		public byte nG;
		public byte nB;
	} // <--- colors of each plane  
} //end namspace
