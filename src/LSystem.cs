/*
 * Builds the successive generations of an L-system: system[0] is the start string, and each of the
 * loops later entries rewrites every single character of the previous one using the first rule
 * whose input matches it. Characters with no matching rule are copied unchanged. For example,
 * start "A" with rules A→AB and B→A gives "A", "AB", "ABA".
 */
using UnityEngine;

public class LSystem
{
    public string[] system;

	public LSystem (string start, int loops, Rule[] rules)
    {
        system = new string[loops + 1];
        system[0] = start;
        for(int i = 0; i < loops; i ++)
        {
            string system_result = string.Empty;
            for(int n = 0; n < start.Length; n ++)
            {
                system_result += LSystem_ApplyRules(start.Substring(n,1), rules);
            }
            system[i + 1] = system_result;
            start = system_result;
        }
	}
    
    public string LSystem_ApplyRules(string input, Rule[] rules)
    {
        for (int i = 0; i < rules.Length; i++)
        {
            if (input == rules[i].input)
            {
                return rules[i].output;
            }
        }
        return input;
    }

    public struct Rule
    {
        public string input, output;

        public Rule(string input, string output)
        {
            this.input = input;
            this.output = output;
        }
    }
}
