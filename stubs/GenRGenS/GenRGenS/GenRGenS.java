/*
 * Stand-in for GenRGenS, the outside random word generator that GenRGensWrapper runs and that no
 * package registry serves. Only what the wrapper uses is here:
 *
 *   java -cp GenRGenS2.1-bin.jar GenRGenS.GenRGenS -size N -nb K file
 *
 * The file is a grammar description: "TYPE = GRAMMAR", "SYMBOLS = WORDS", "START = S", "RULES ="
 * and then rules "L -> s1 s2 ... ;" (symbols are words separated by spaces; a word that stands on
 * some left side is a non-terminal, any other word is a terminal). It prints K words of N
 * terminals derived from the start word, one per line, symbols separated by spaces, and nothing
 * else. Each word is drawn uniformly among the derivation trees that give N terminals: the trees
 * are counted per symbol and length, then a tree is built top-down with choices weighted by those
 * counts. With no such word it prints nothing and exits with status 1.
 */
package GenRGenS;

import java.math.BigInteger;
import java.nio.file.Files;
import java.nio.file.Paths;
import java.util.ArrayList;
import java.util.HashMap;
import java.util.LinkedHashMap;
import java.util.List;
import java.util.Map;
import java.util.Random;

public class GenRGenS {
    private final Map<String, List<String[]>> rules = new LinkedHashMap<>();
    /** trees[X][n]: number of derivation trees of non-terminal X that give n terminals. */
    private final Map<String, BigInteger[]> trees = new HashMap<>();
    private final Random random = new Random();
    private String start;

    GenRGenS(String description, int size) {
        int rulesAt = description.indexOf("RULES");
        for (String line : description.substring(0, Math.max(rulesAt, 0)).split("\n"))
            if (line.trim().startsWith("START"))
                start = line.substring(line.indexOf('=') + 1).trim();
        String body = description.substring(description.indexOf('=', rulesAt) + 1);
        for (String rule : body.split(";")) {
            int arrow = rule.indexOf("->");
            if (arrow < 0)
                continue;
            String left = rule.substring(0, arrow).trim();
            String right = rule.substring(arrow + 2).trim();
            rules.computeIfAbsent(left, l -> new ArrayList<>()).add(right.isEmpty() ? new String[0] : right.split("\\s+"));
        }
        for (String left : rules.keySet()) {
            BigInteger[] counts = new BigInteger[size + 1];
            java.util.Arrays.fill(counts, BigInteger.ZERO);
            trees.put(left, counts);
        }
        // Length by length; unit and empty rules make a length depend on itself, so each length is
        // recomputed until it settles (a cycle of unit rules is cut after that many rounds).
        for (int n = 0; n <= size; n++)
            for (int round = 0; round <= rules.size(); round++)
                for (Map.Entry<String, List<String[]>> entry : rules.entrySet()) {
                    BigInteger sum = BigInteger.ZERO;
                    for (String[] right : entry.getValue())
                        sum = sum.add(ways(right, 0, n)[n]);
                    trees.get(entry.getKey())[n] = sum;
                }
    }

    private BigInteger count(String symbol, int n) {
        BigInteger[] counts = trees.get(symbol);
        if (counts == null)
            return n == 1 ? BigInteger.ONE : BigInteger.ZERO; // a terminal
        return counts[n];
    }

    /** ways[m]: number of ways the symbols right[i..] give m terminals, for m up to n. */
    private BigInteger[] ways(String[] right, int i, int n) {
        BigInteger[] result = new BigInteger[n + 1];
        java.util.Arrays.fill(result, BigInteger.ZERO);
        if (i == right.length) {
            result[0] = BigInteger.ONE;
            return result;
        }
        BigInteger[] rest = ways(right, i + 1, n);
        for (int m = 0; m <= n; m++)
            for (int j = 0; j <= m; j++)
                result[m] = result[m].add(count(right[i], j).multiply(rest[m - j]));
        return result;
    }

    /** An index drawn with chances proportional to the weights (their sum is positive). */
    private int pick(List<BigInteger> weights) {
        BigInteger total = weights.stream().reduce(BigInteger.ZERO, BigInteger::add);
        BigInteger draw;
        do {
            draw = new BigInteger(total.bitLength(), random);
        } while (draw.compareTo(total) >= 0);
        for (int i = 0; ; i++) {
            draw = draw.subtract(weights.get(i));
            if (draw.signum() < 0)
                return i;
        }
    }

    /** Appends to word the terminals of a random tree of symbol that gives n terminals. */
    private void derive(String symbol, int n, List<String> word) {
        if (!rules.containsKey(symbol)) {
            word.add(symbol);
            return;
        }
        List<String[]> options = rules.get(symbol);
        List<BigInteger> weights = new ArrayList<>();
        for (String[] right : options)
            weights.add(ways(right, 0, n)[n]);
        String[] right = options.get(pick(weights));
        for (int i = 0; i < right.length; i++) {
            BigInteger[] rest = ways(right, i + 1, n);
            List<BigInteger> lengths = new ArrayList<>();
            for (int m = 0; m <= n; m++)
                lengths.add(count(right[i], m).multiply(rest[n - m]));
            int m = pick(lengths);
            derive(right[i], m, word);
            n -= m;
        }
    }

    public static void main(String[] args) throws Exception {
        int size = -1, nb = 1;
        String file = null;
        for (int i = 0; i < args.length; i++) {
            if (args[i].equals("-size"))
                size = Integer.parseInt(args[++i]);
            else if (args[i].equals("-nb"))
                nb = Integer.parseInt(args[++i]);
            else
                file = args[i];
        }
        if (size < 0 || file == null) {
            System.err.println("usage: GenRGenS.GenRGenS -size N -nb K file");
            System.exit(2);
        }
        GenRGenS generator = new GenRGenS(new String(Files.readAllBytes(Paths.get(file))).replace("\r", ""), size);
        if (generator.start == null || generator.count(generator.start, size).signum() == 0)
            System.exit(1);
        StringBuilder out = new StringBuilder();
        for (int k = 0; k < nb; k++) {
            List<String> word = new ArrayList<>();
            generator.derive(generator.start, size, word);
            out.append(String.join(" ", word)).append('\n');
        }
        System.out.print(out);
    }
}
