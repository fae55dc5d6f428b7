// Stand-in for the ClamAV.Managed wrapper, which no registry serves. It holds only what AVEngine
// calls and hands the work on to Debian's libclamav (package libclamav12, pulled in by clamav)
// through DllImport: the engine loads the signature files of a folder and really scans files.
using System;
using System.Runtime.InteropServices;

namespace ClamAV.Managed
{
	public enum ScanOptions { Max }

	public enum ScanResult { Clean, Virus, Error }

	public class ClamEngine : IDisposable
	{
		const string Lib = "libclamav.so.12";
		const int CL_SUCCESS = 0, CL_VIRUS = 1;
		// CL_DB_PHISHING | CL_DB_PHISHING_URLS | CL_DB_BYTECODE, libclamav's standard set
		const uint CL_DB_STDOPT = 0x2 | 0x8 | 0x2000;

		[StructLayout(LayoutKind.Sequential)]
		struct cl_scan_options { public uint general, parse, heuristic, mail, dev; }

		[DllImport(Lib)] static extern int cl_init(uint initoptions);
		[DllImport(Lib)] static extern IntPtr cl_engine_new();
		[DllImport(Lib)] static extern int cl_engine_free(IntPtr engine);
		[DllImport(Lib)] static extern int cl_load(string path, IntPtr engine, ref uint signo, uint dboptions);
		[DllImport(Lib)] static extern int cl_engine_compile(IntPtr engine);
		[DllImport(Lib)] static extern int cl_scanfile(string filename, out IntPtr virname, out UIntPtr scanned, IntPtr engine, ref cl_scan_options options);
		[DllImport(Lib)] static extern IntPtr cl_strerror(int clerror);

		static readonly int init_result = cl_init(0);
		IntPtr engine;

		public ClamEngine()
		{
			if (init_result != CL_SUCCESS) throw new Exception("cl_init: " + Error(init_result));
			engine = cl_engine_new();
			if (engine == IntPtr.Zero) throw new Exception("cl_engine_new failed");
		}

		static string Error(int code)
		{
			return Marshal.PtrToStringAnsi(cl_strerror(code));
		}

		/// <summary>Loads every signature file of the folder and compiles the engine.</summary>
		public void LoadDatabase(string folder)
		{
			uint signatures = 0;
			int rc = cl_load(System.IO.Path.GetFullPath(folder), engine, ref signatures, CL_DB_STDOPT);
			if (rc != CL_SUCCESS) throw new Exception("cl_load: " + Error(rc));
			rc = cl_engine_compile(engine);
			if (rc != CL_SUCCESS) throw new Exception("cl_engine_compile: " + Error(rc));
		}

		public ScanResult ScanFile(string file, ScanOptions options, out string virusname)
		{
			// Max: every parser of libclamav is switched on.
			cl_scan_options opts = new cl_scan_options { parse = 0xFFFFFFFF };
			int rc = cl_scanfile(System.IO.Path.GetFullPath(file), out IntPtr virname, out UIntPtr scanned, engine, ref opts);
			virusname = rc == CL_VIRUS ? Marshal.PtrToStringAnsi(virname) : "";
			if (rc == CL_VIRUS) return ScanResult.Virus;
			return rc == CL_SUCCESS ? ScanResult.Clean : ScanResult.Error;
		}

		public void Dispose()
		{
			if (engine != IntPtr.Zero) cl_engine_free(engine);
			engine = IntPtr.Zero;
		}
	}
}
